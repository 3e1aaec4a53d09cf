using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace ContentBuilder
{
    /// <summary>
    /// An effect in MonoGame's MGFX format (version 10, OpenGL profile), as Effect reads it: constant buffers, GLSL shaders,
    /// parameters, then one technique per call to AddTechnique with one pass each. The GLSL follows MonoGame's OpenGL
    /// conventions: each stage keeps its parameters in one uniform vec4 array (vs_uniforms_vec4 / ps_uniforms_vec4) that a
    /// constant buffer of the same name fills, the vertex shader applies the device's posFixup uniform to gl_Position, and
    /// attributes and samplers are bound by the names listed here.
    /// </summary>
    public class MgfxEffect
    {
        const int Version = 10;
        const int OpenGLProfile = 0;

        class Parameter
        {
            public EffectParameterClass Class;
            public EffectParameterType Type;
            public string Name;
            public int Rows;
            public int Columns;
        }

        class ConstantBuffer
        {
            public string Name;
            public int Size;
            public int[] Parameters;
            public int[] Offsets;
        }

        class Shader
        {
            public bool IsVertex;
            public string Glsl;
            public Sampler[] Samplers;
            public int[] ConstantBuffers;
            public Attribute[] Attributes;
        }

        class Technique
        {
            public string Name;
            public int VertexShader;
            public int PixelShader;
        }

        /// <summary>
        /// A texture sampler of a pixel shader: the GLSL sampler2D uniform, its texture unit, the Texture2D parameter that
        /// feeds it and the sampler state the pass sets (null leaves the device's state).
        /// </summary>
        public class Sampler
        {
            public string Name;
            public int Slot;
            public int Parameter;
            public SamplerState State;
        }

        /// <summary>
        /// A vertex attribute: the GLSL attribute name and the vertex element (usage, usage index) it takes.
        /// </summary>
        public class Attribute
        {
            public string Name;
            public VertexElementUsage Usage;
            public int UsageIndex;
        }

        List<Parameter> parameters = new List<Parameter>();
        List<ConstantBuffer> constantBuffers = new List<ConstantBuffer>();
        List<Shader> shaders = new List<Shader>();
        List<Technique> techniques = new List<Technique>();

        /// <summary>
        /// Adds a float parameter (scalar, vector or matrix, by its rows and columns) and returns its index.
        /// </summary>
        public int AddParameter(string name, EffectParameterClass parameterClass, int rows, int columns)
        {
            parameters.Add(new Parameter { Class = parameterClass, Type = EffectParameterType.Single, Name = name, Rows = rows, Columns = columns });
            return parameters.Count - 1;
        }

        /// <summary>
        /// Adds a Texture2D parameter and returns its index.
        /// </summary>
        public int AddTextureParameter(string name)
        {
            parameters.Add(new Parameter { Class = EffectParameterClass.Object, Type = EffectParameterType.Texture2D, Name = name });
            return parameters.Count - 1;
        }

        /// <summary>
        /// Adds a constant buffer: the uniform array it fills, its size in bytes and each parameter with its byte offset.
        /// Returns its index.
        /// </summary>
        public int AddConstantBuffer(string name, int size, int[] parameterIndices, int[] offsets)
        {
            constantBuffers.Add(new ConstantBuffer { Name = name, Size = size, Parameters = parameterIndices, Offsets = offsets });
            return constantBuffers.Count - 1;
        }

        /// <summary>
        /// Adds a vertex shader and returns its index.
        /// </summary>
        public int AddVertexShader(string glsl, int[] constantBufferIndices, Attribute[] attributes)
        {
            shaders.Add(new Shader { IsVertex = true, Glsl = glsl, Samplers = new Sampler[0], ConstantBuffers = constantBufferIndices, Attributes = attributes });
            return shaders.Count - 1;
        }

        /// <summary>
        /// Adds a pixel shader and returns its index.
        /// </summary>
        public int AddPixelShader(string glsl, int[] constantBufferIndices, Sampler[] samplers)
        {
            shaders.Add(new Shader { IsVertex = false, Glsl = glsl, Samplers = samplers, ConstantBuffers = constantBufferIndices, Attributes = new Attribute[0] });
            return shaders.Count - 1;
        }

        /// <summary>
        /// Adds a technique with one pass that sets no render states. A vertex shader of -1 keeps the one bound before
        /// (SpriteBatch's own, for a sprite pixel shader).
        /// </summary>
        public void AddTechnique(string name, int vertexShader, int pixelShader)
        {
            techniques.Add(new Technique { Name = name, VertexShader = vertexShader, PixelShader = pixelShader });
        }

        /// <summary>
        /// The effect as MGFX bytes: header ("MGFX", version, profile, effect key), the body, then "MGFX" again.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] body = WriteBody();

            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write("MGFX".ToCharArray());
                writer.Write((byte)Version);
                writer.Write((byte)OpenGLProfile);
                // The device caches effects by this key, so it must differ between effects.
                writer.Write(Hash(body));
                writer.Write(body);
                writer.Write("MGFX".ToCharArray());
            }
            return stream.ToArray();
        }

        byte[] WriteBody()
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(constantBuffers.Count);
                foreach (ConstantBuffer buffer in constantBuffers)
                {
                    writer.Write(buffer.Name);
                    writer.Write((short)buffer.Size);
                    writer.Write(buffer.Parameters.Length);
                    for (int i = 0; i < buffer.Parameters.Length; i++)
                    {
                        writer.Write(buffer.Parameters[i]);
                        writer.Write((ushort)buffer.Offsets[i]);
                    }
                }

                writer.Write(shaders.Count);
                foreach (Shader shader in shaders)
                {
                    WriteShader(writer, shader);
                }

                writer.Write(parameters.Count);
                foreach (Parameter parameter in parameters)
                {
                    writer.Write((byte)parameter.Class);
                    writer.Write((byte)parameter.Type);
                    writer.Write(parameter.Name);
                    writer.Write("");
                    writer.Write(0);
                    writer.Write((byte)parameter.Rows);
                    writer.Write((byte)parameter.Columns);
                    writer.Write(0);
                    writer.Write(0);
                    // Initial value: zero.
                    if (parameter.Type == EffectParameterType.Single)
                    {
                        for (int i = 0; i < parameter.Rows * parameter.Columns; i++)
                        {
                            writer.Write(0f);
                        }
                    }
                }

                writer.Write(techniques.Count);
                foreach (Technique technique in techniques)
                {
                    writer.Write(technique.Name);
                    writer.Write(0);
                    writer.Write(1);
                    writer.Write("");
                    writer.Write(0);
                    writer.Write(technique.VertexShader);
                    writer.Write(technique.PixelShader);
                    writer.Write(false);
                    writer.Write(false);
                    writer.Write(false);
                }
            }
            return stream.ToArray();
        }

        static void WriteShader(BinaryWriter writer, Shader shader)
        {
            byte[] glsl = System.Text.Encoding.ASCII.GetBytes(shader.Glsl);
            writer.Write(shader.IsVertex);
            writer.Write(glsl.Length);
            writer.Write(glsl);

            writer.Write((byte)shader.Samplers.Length);
            foreach (Sampler sampler in shader.Samplers)
            {
                writer.Write((byte)0);
                writer.Write((byte)sampler.Slot);
                writer.Write((byte)sampler.Slot);
                writer.Write(sampler.State != null);
                if (sampler.State != null)
                {
                    writer.Write((byte)sampler.State.AddressU);
                    writer.Write((byte)sampler.State.AddressV);
                    writer.Write((byte)sampler.State.AddressW);
                    writer.Write(sampler.State.BorderColor.R);
                    writer.Write(sampler.State.BorderColor.G);
                    writer.Write(sampler.State.BorderColor.B);
                    writer.Write(sampler.State.BorderColor.A);
                    writer.Write((byte)sampler.State.Filter);
                    writer.Write(sampler.State.MaxAnisotropy);
                    writer.Write(sampler.State.MaxMipLevel);
                    writer.Write(sampler.State.MipMapLevelOfDetailBias);
                }
                writer.Write(sampler.Name);
                writer.Write((byte)sampler.Parameter);
            }

            writer.Write((byte)shader.ConstantBuffers.Length);
            foreach (int buffer in shader.ConstantBuffers)
            {
                writer.Write((byte)buffer);
            }

            writer.Write((byte)shader.Attributes.Length);
            foreach (Attribute attribute in shader.Attributes)
            {
                writer.Write(attribute.Name);
                writer.Write((byte)attribute.Usage);
                writer.Write((byte)attribute.UsageIndex);
                // The location is looked up by name once the program is linked.
                writer.Write((short)0);
            }
        }

        /// <summary>
        /// FNV-1a hash of the effect body.
        /// </summary>
        static int Hash(byte[] data)
        {
            uint hash = 2166136261;
            foreach (byte b in data)
            {
                hash = (hash ^ b) * 16777619;
            }
            return (int)hash;
        }
    }
}
