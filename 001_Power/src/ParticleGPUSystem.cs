using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Linq;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using PowerRuntime;

namespace Power
{
    /// <summary>
    /// Vertex struct for particles, to use the graphics card
    /// </summary>
    struct ParticleGPUVertex
    {
        /// <summary>
        /// Corner is set once in the constructor and never rewritten by AddParticle. It tells the
        /// vertex shader which corner of the quad this vertex is.
        /// </summary>
        public Short2 Corner;
        public Vector2 Position;
        public Vector2 Velocity;
        public Color Color;
        public Color Random;
        public float Time;
        public float ScaleFactor;

        /// <summary>
        /// 36 bytes is the field sizes added up: Short2 4, two Vector2 8 each, two Color 4 each,
        /// two floats 4 each. The offsets below must follow the field order, so a field added,
        /// removed or moved needs this constant and the declaration changed together.
        /// </summary>
        public const int SizeInBytes = 36;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 2),
            new VertexElement(4, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.Normal, 0),
            new VertexElement(20, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 1),
            new VertexElement(28, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.Position, 1)
        );
    }

    /// <summary>
    /// A particle system that moves its particles on the graphics card. Particles are written once into a
    /// circular vertex buffer when they are added; the vertex shader works out where each one is from its
    /// birth time, so the CPU only keeps track of which part of the ring is in use.
    /// </summary>
    public abstract class ParticleGPUSystem : IDrawableObject
    {
        #region Fields

        private static Effect baseEffect;
        private static GraphicsDevice graphicsDevice;
        private static Random random = new Random();

        private ParticleGPUSettings settings = new ParticleGPUSettings();

        private Effect particleEffect;
        private EffectParameter effectViewParameter;
        private EffectParameter effectProjectionParameter;
        private EffectParameter effectTimeParameter;

        private ParticleGPUVertex[] particles;
        private DynamicVertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        // The particles form a ring, split into four parts:
        // active (drawn, in the vertex buffer), new (added since the last draw, not uploaded yet),
        // free (unused) and retired (too old to draw, waiting until the GPU is surely done with them).
        private int firstActiveParticle;
        private int firstNewParticle;
        private int firstFreeParticle;
        private int firstRetiredParticle;

        private float currentTime;
        private int drawCounter;

        private Matrix camera = Matrix.Identity;

        #endregion

        #region Initialization

        /// <summary>
        /// Gives every particle system the particle effect and the device. Call once, before any system is created.
        /// </summary>
        public static void Initialize(Effect effect, GraphicsDevice device)
        {
            baseEffect = effect;
            graphicsDevice = device;
        }

        /// <summary>
        /// Creates the system: reads the settings of the derived class, loads its texture and
        /// builds the vertex and index buffers for settings.MaxParticles particles.
        /// </summary>
        protected ParticleGPUSystem(ContentManager content)
        {
            InitializeSettings(settings);

            // Four vertices per particle: particle i owns vertices i*4 through i*4+3.
            particles = new ParticleGPUVertex[settings.MaxParticles * 4];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                particles[i * 4 + 0].Corner = new Short2(-1, -1);
                particles[i * 4 + 1].Corner = new Short2(1, -1);
                particles[i * 4 + 2].Corner = new Short2(1, 1);
                particles[i * 4 + 3].Corner = new Short2(-1, 1);
            }

            vertexBuffer = new DynamicVertexBuffer(graphicsDevice, ParticleGPUVertex.VertexDeclaration,
                                                   settings.MaxParticles * 4, BufferUsage.WriteOnly);

            // The indices are 16-bit, so the highest vertex index, MaxParticles * 4 - 1, must fit
            // in a ushort. That limits MaxParticles to at most 16384.
            ushort[] indices = new ushort[settings.MaxParticles * 6];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                // The triangles 0-1-2 and 0-2-3 cover the quad.
                indices[i * 6 + 0] = (ushort)(i * 4 + 0);
                indices[i * 6 + 1] = (ushort)(i * 4 + 1);
                indices[i * 6 + 2] = (ushort)(i * 4 + 2);

                indices[i * 6 + 3] = (ushort)(i * 4 + 0);
                indices[i * 6 + 4] = (ushort)(i * 4 + 2);
                indices[i * 6 + 5] = (ushort)(i * 4 + 3);
            }

            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);

            LoadParticleEffect(content);
        }

        /// <summary>
        /// Derived classes fill in their settings here.
        /// </summary>
        protected abstract void InitializeSettings(ParticleGPUSettings settings);

        /// <summary>
        /// Each system gets its own copy of the effect, since its settings are stored in the effect parameters.
        /// </summary>
        private void LoadParticleEffect(ContentManager content)
        {
            particleEffect = baseEffect.Clone();

            EffectParameterCollection parameters = particleEffect.Parameters;

            effectViewParameter = parameters["View"];
            effectProjectionParameter = parameters["Projection"];
            // Only these three are changed after loading. The rest are fixed from the settings.
            effectTimeParameter = parameters["CurrentTime"];

            parameters["Duration"].SetValue(settings.Duration);
            parameters["DurationRandomness"].SetValue(settings.DurationRandomness);
            parameters["Force"].SetValue(settings.Force);
            parameters["EndVelocity"].SetValue(settings.EndVelocity);
            parameters["RotateSpeed"].SetValue(new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
            parameters["StartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
            parameters["EndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));

            Texture2D texture = content.Load<Texture2D>(settings.TextureName);
            parameters["Texture"].SetValue(texture);

            particleEffect.CurrentTechnique = particleEffect.Techniques["Particles"];
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Advances the clock of the system and retires the particles that have lived their time.
        /// </summary>
        public void Update(float elapsed)
        {
            currentTime += elapsed;

            RetireActiveParticles();
            FreeRetiredParticles();

            // With no particles alive the clock can start again from zero, which keeps the float precise.
            if (firstActiveParticle == firstFreeParticle)
                currentTime = 0;

            // The draw counter is reset only when nothing is waiting to be freed, because retired
            // slots store counts that are measured against it.
            if (firstRetiredParticle == firstActiveParticle)
                drawCounter = 0;
        }

        /// <summary>
        /// Moves the particles that are past their longest possible lifetime from the active part of the ring to the retired part.
        /// </summary>
        private void RetireActiveParticles()
        {
            // Longest possible life. For example, Duration 2 and DurationRandomness 0.5 give 3
            // seconds.
            float particleDuration = settings.Duration * (1 + settings.DurationRandomness);

            while (firstActiveParticle != firstNewParticle)
            {
                // All four vertices share one Time, so only the first is read. Particles enter the
                // ring in birth order, so the first one that is still young ends the loop.
                float particleAge = currentTime - particles[firstActiveParticle * 4].Time;

                if (particleAge < particleDuration)
                    break;

                // Remember when it was retired, to know when its slot can be used again.
                particles[firstActiveParticle * 4].Time = drawCounter;

                firstActiveParticle++;

                if (firstActiveParticle >= settings.MaxParticles)
                    firstActiveParticle = 0;
            }
        }

        /// <summary>
        /// Frees the retired particles once a few frames have been drawn since their retirement,
        /// so that the GPU no longer reads their vertices when they are overwritten.
        /// </summary>
        private void FreeRetiredParticles()
        {
            while (firstRetiredParticle != firstActiveParticle)
            {
                // Age in draws, not seconds: a slot is reused only after three more Draw calls, so
                // a frame still being rendered never reads a vertex that is being overwritten.
                int age = drawCounter - (int)particles[firstRetiredParticle * 4].Time;

                if (age < 3)
                    break;

                firstRetiredParticle++;

                if (firstRetiredParticle >= settings.MaxParticles)
                    firstRetiredParticle = 0;
            }
        }

        /// <summary>
        /// Sets the camera the particles are drawn through. Callers give the matrix that takes world positions to
        /// clip space (an orthographic projection of what the camera sees).
        /// </summary>
        public void SetCamera(Matrix camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// Uploads the new particles and draws the active ones with the graphics device directly.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet sheet)
        {
            GraphicsDevice device = graphicsDevice;

            // Restore the vertex buffer contents if the graphics device was lost.
            if (vertexBuffer.IsContentLost)
            {
                // The whole array is uploaded, free and retired slots included, so every active
                // particle is restored in one call.
                vertexBuffer.SetData(particles);
            }

            // Upload comes before drawing so that particles added since the last frame appear in
            // this one.
            if (firstNewParticle != firstFreeParticle)
            {
                AddNewParticlesToVertexBuffer();
            }

            if (firstActiveParticle != firstFreeParticle)
            {
                device.BlendState = settings.BlendState;
                device.DepthStencilState = DepthStencilState.None;
                device.RasterizerState = RasterizerState.CullNone;
                device.SamplerStates[0] = SamplerState.LinearClamp;

                // The effect takes world positions to screen pixels (View), then pixels to clip space (Projection).
                Viewport viewport = device.Viewport;
                Matrix projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, 1);
                effectProjectionParameter.SetValue(projection);
                // View is camera times the inverse of the pixel projection. Applying View and then
                // Projection therefore gives back the camera matrix.
                effectViewParameter.SetValue(camera * Matrix.Invert(projection));
                effectTimeParameter.SetValue(currentTime);

                device.SetVertexBuffer(vertexBuffer);
                device.Indices = indexBuffer;

                foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    if (firstActiveParticle < firstFreeParticle)
                    {
                        // The active particles are all in one consecutive range.
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, firstActiveParticle * 6,
                                                     (firstFreeParticle - firstActiveParticle) * 2);
                    }
                    else
                    {
                        // The active particles wrap past the end of the ring: draw them in two ranges.
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, firstActiveParticle * 6,
                                                     (settings.MaxParticles - firstActiveParticle) * 2);

                        if (firstFreeParticle > 0)
                        {
                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, firstFreeParticle * 2);
                        }
                    }
                }
            }

            // The counter advances on every call, even when nothing is drawn, because retirement
            // ages are measured in calls.
            drawCounter++;
        }

        /// <summary>
        /// Copies the particles added since the last draw into the vertex buffer.
        /// </summary>
        private void AddNewParticlesToVertexBuffer()
        {
            int stride = ParticleGPUVertex.SizeInBytes;

            // NoOverwrite is allowed because only the new part of the ring is written, and the GPU
            // never draws that part until this upload is done.
            if (firstNewParticle < firstFreeParticle)
            {
                // Byte offset is particle index times 4 vertices times 36 bytes. For example,
                // particle 10 starts at byte 1440.
                vertexBuffer.SetData(firstNewParticle * stride * 4, particles, firstNewParticle * 4,
                                     (firstFreeParticle - firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
            }
            else
            {
                vertexBuffer.SetData(firstNewParticle * stride * 4, particles, firstNewParticle * 4,
                                     (settings.MaxParticles - firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);

                if (firstFreeParticle > 0)
                {
                    vertexBuffer.SetData(0, particles, 0, firstFreeParticle * 4, stride, SetDataOptions.NoOverwrite);
                }
            }

            // The uploaded particles become part of the active range.
            firstNewParticle = firstFreeParticle;
        }

        #endregion

        #region Adding Particles

        /// <summary>
        /// Adds a white particle of normal size.
        /// </summary>
        public void AddParticle(Vector2 position, Vector2 velocity)
        {
            AddParticle(position, velocity, Color.White, 1f);
        }

        /// <summary>
        /// Adds a particle. The velocity is scaled by InputVelocityMultiplier and given a random spread from the settings.
        /// Nothing is added when every slot of the ring is in use.
        /// </summary>
        public void AddParticle(Vector2 position, Vector2 velocity, Color color, float scaleFactor)
        {
            // One slot always stays empty so that a full ring can be told apart from an empty one:
            // with MaxParticles of N, at most N - 1 particles are alive at once.
            int nextFreeParticle = firstFreeParticle + 1;

            if (nextFreeParticle >= settings.MaxParticles)
                nextFreeParticle = 0;

            // The ring is full, so the particle is dropped without notice rather than overwriting
            // one the GPU may still read.
            if (nextFreeParticle == firstRetiredParticle)
                return;

            velocity *= settings.InputVelocityMultiplier;
            velocity.X += MathHelper.Lerp(settings.MinVelocityX, settings.MaxVelocityX, (float)random.NextDouble());
            velocity.Y += MathHelper.Lerp(settings.MinVelocityY, settings.MaxVelocityY, (float)random.NextDouble());

            // Next(255) yields 0 to 254 for each channel.
            Color randomValues = new Color((byte)random.Next(255), (byte)random.Next(255),
                                           (byte)random.Next(255), (byte)random.Next(255));

            // All four vertices of the quad get the same data, and their Corner is left as it is.
            for (int i = 0; i < 4; i++)
            {
                particles[firstFreeParticle * 4 + i].Position = position;
                particles[firstFreeParticle * 4 + i].Velocity = velocity;
                particles[firstFreeParticle * 4 + i].Color = color;
                particles[firstFreeParticle * 4 + i].Random = randomValues;
                particles[firstFreeParticle * 4 + i].Time = currentTime;
                particles[firstFreeParticle * 4 + i].ScaleFactor = scaleFactor;
            }

            firstFreeParticle = nextFreeParticle;
        }

        #endregion
    }
}
