using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the game's two effects from their GLSL sources (content/Effects, built into this tool):
    /// PowerAssets/ParticleEffect, the GPU particle shader ParticleGPUSystem drives, and NebulaShader, the pixel shader
    /// NebulaBase draws the nebula through with SpriteBatch.
    /// </summary>
    public static class EffectWriter
    {
        const string EffectReader = "Microsoft.Xna.Framework.Content.EffectReader";

        public static void Write(string contentDir)
        {
            WriteEffect(Path.Combine(contentDir, "PowerAssets", "ParticleEffect.xnb"), ParticleEffect());
            WriteEffect(Path.Combine(contentDir, "NebulaShader.xnb"), NebulaShader());
        }

        /// <summary>
        /// The particle effect: technique "Particles"; every parameter lives in the vertex shader's registers
        /// (the offsets match the #defines of ParticleEffect.vert.glsl), the texture in the pixel shader's sampler.
        /// </summary>
        static MgfxEffect ParticleEffect()
        {
            MgfxEffect effect = new MgfxEffect();
            int view = effect.AddParameter("View", EffectParameterClass.Matrix, 4, 4);
            int projection = effect.AddParameter("Projection", EffectParameterClass.Matrix, 4, 4);
            int currentTime = effect.AddParameter("CurrentTime", EffectParameterClass.Scalar, 1, 1);
            int duration = effect.AddParameter("Duration", EffectParameterClass.Scalar, 1, 1);
            int durationRandomness = effect.AddParameter("DurationRandomness", EffectParameterClass.Scalar, 1, 1);
            int endVelocity = effect.AddParameter("EndVelocity", EffectParameterClass.Scalar, 1, 1);
            int force = effect.AddParameter("Force", EffectParameterClass.Vector, 1, 2);
            int rotateSpeed = effect.AddParameter("RotateSpeed", EffectParameterClass.Vector, 1, 2);
            int startSize = effect.AddParameter("StartSize", EffectParameterClass.Vector, 1, 2);
            int endSize = effect.AddParameter("EndSize", EffectParameterClass.Vector, 1, 2);
            int texture = effect.AddTextureParameter("Texture");

            int uniforms = effect.AddConstantBuffer("vs_uniforms_vec4", 11 * 16,
                new[] { view, projection, currentTime, duration, durationRandomness, endVelocity, force, rotateSpeed, startSize, endSize },
                new[] { 0, 64, 128, 132, 136, 140, 144, 152, 160, 168 });

            int vertexShader = effect.AddVertexShader(ReadSource("ParticleEffect.vert.glsl"), new[] { uniforms }, new[]
            {
                new MgfxEffect.Attribute { Name = "vs_v0", Usage = VertexElementUsage.Position, UsageIndex = 2 },
                new MgfxEffect.Attribute { Name = "vs_v1", Usage = VertexElementUsage.Position, UsageIndex = 0 },
                new MgfxEffect.Attribute { Name = "vs_v2", Usage = VertexElementUsage.Normal, UsageIndex = 0 },
                new MgfxEffect.Attribute { Name = "vs_v3", Usage = VertexElementUsage.Color, UsageIndex = 0 },
                new MgfxEffect.Attribute { Name = "vs_v4", Usage = VertexElementUsage.Color, UsageIndex = 1 },
                new MgfxEffect.Attribute { Name = "vs_v5", Usage = VertexElementUsage.TextureCoordinate, UsageIndex = 0 },
                new MgfxEffect.Attribute { Name = "vs_v6", Usage = VertexElementUsage.Position, UsageIndex = 1 },
            });
            int pixelShader = effect.AddPixelShader(ReadSource("ParticleEffect.frag.glsl"), new int[0], new[]
            {
                new MgfxEffect.Sampler { Name = "ps_s0", Slot = 0, Parameter = texture, State = SamplerState.LinearClamp },
            });

            effect.AddTechnique("Particles", vertexShader, pixelShader);
            return effect;
        }

        /// <summary>
        /// The nebula effect: a pixel shader only, so SpriteBatch's vertex shader stays bound; it samples the sprite's
        /// texture on unit 0 with the sampler state given to SpriteBatch.Begin.
        /// </summary>
        static MgfxEffect NebulaShader()
        {
            MgfxEffect effect = new MgfxEffect();
            int fadeFactor = effect.AddParameter("FadeFactor", EffectParameterClass.Scalar, 1, 1);
            int alphaFactor = effect.AddParameter("alphaFactor", EffectParameterClass.Scalar, 1, 1);
            int texture = effect.AddTextureParameter("Texture");

            int uniforms = effect.AddConstantBuffer("ps_uniforms_vec4", 16, new[] { fadeFactor, alphaFactor }, new[] { 0, 4 });
            int pixelShader = effect.AddPixelShader(ReadSource("NebulaShader.frag.glsl"), new[] { uniforms }, new[]
            {
                new MgfxEffect.Sampler { Name = "ps_s0", Slot = 0, Parameter = texture, State = null },
            });

            effect.AddTechnique("Nebula", -1, pixelShader);
            return effect;
        }

        static string ReadSource(string name)
        {
            using (Stream stream = typeof(EffectWriter).Assembly.GetManifestResourceStream("Effects/" + name))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// An Effect XNB: the reader index, then the MGFX bytes with their length in front.
        /// </summary>
        static void WriteEffect(string path, MgfxEffect effect)
        {
            byte[] code = effect.ToBytes();
            XnbWriter.Write(path, new[] { EffectReader }, writer =>
            {
                writer.Write7BitEncodedInt(1);
                writer.Write(code.Length);
                writer.Write(code);
            });
        }
    }
}
