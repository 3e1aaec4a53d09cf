#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

// GPU particles, vertex shader. Every corner of a particle carries the particle's birth values; the shader works
// out where the particle is now from its age, so the CPU never moves a particle.
//
// The effect parameters arrive in one array of registers, at the offsets the content tool gives them.
// Matrices are stored one column per register, so a row vector times the matrix is one dot product per register.
uniform vec4 vs_uniforms_vec4[11];
// Set by the graphics device: y flip when drawing into a render target, pixel offset, in xy/zw.
uniform vec4 posFixup;

#define View mat4(vs_uniforms_vec4[0], vs_uniforms_vec4[1], vs_uniforms_vec4[2], vs_uniforms_vec4[3])
#define Projection mat4(vs_uniforms_vec4[4], vs_uniforms_vec4[5], vs_uniforms_vec4[6], vs_uniforms_vec4[7])
#define CurrentTime vs_uniforms_vec4[8].x
#define Duration vs_uniforms_vec4[8].y
#define DurationRandomness vs_uniforms_vec4[8].z
#define EndVelocity vs_uniforms_vec4[8].w
#define Force vs_uniforms_vec4[9].xy
#define RotateSpeed vs_uniforms_vec4[9].zw
#define StartSize vs_uniforms_vec4[10].xy
#define EndSize vs_uniforms_vec4[10].zw

attribute vec4 vs_v0;
#define Corner vs_v0.xy
attribute vec4 vs_v1;
#define Position vs_v1.xy
attribute vec4 vs_v2;
#define Velocity vs_v2.xy
attribute vec4 vs_v3;
#define Color vs_v3
attribute vec4 vs_v4;
#define Random vs_v4
attribute vec4 vs_v5;
#define Time vs_v5.x
attribute vec4 vs_v6;
#define ScaleFactor vs_v6.x

varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    float age = CurrentTime - Time;

    // Each particle lives a little longer than Duration, by its own random amount.
    float lifetime = Duration * (1.0 + Random.x * DurationRandomness);
    float normalizedAge = clamp(age / lifetime, 0.0, 1.0);

    // The speed goes linearly from the start velocity to EndVelocity times it over the lifetime:
    // the distance travelled is the integral of that, plus the constant acceleration of Force.
    float velocityIntegral = normalizedAge + (EndVelocity - 1.0) * normalizedAge * normalizedAge / 2.0;
    vec2 position = Position + Velocity * velocityIntegral * lifetime + Force * age * age / 2.0;

    float startSize = mix(StartSize.x, StartSize.y, Random.y);
    float endSize = mix(EndSize.x, EndSize.y, Random.w);
    float size = mix(startSize, endSize, normalizedAge) * ScaleFactor;

    float rotation = mix(RotateSpeed.x, RotateSpeed.y, Random.z) * age;
    float c = cos(rotation);
    float s = sin(rotation);
    vec2 corner = vec2(Corner.x * c - Corner.y * s, Corner.x * s + Corner.y * c);
    position += corner * size / 2.0;

    gl_Position = vec4(position, 0.0, 1.0) * View * Projection;

    // Fade in quickly, then out slowly.
    vFrontColor = Color;
    vFrontColor.a *= normalizedAge * (1.0 - normalizedAge) * (1.0 - normalizedAge) * 6.7;
    vTexCoord0 = vec4((Corner + 1.0) / 2.0, 0.0, 0.0);

    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
