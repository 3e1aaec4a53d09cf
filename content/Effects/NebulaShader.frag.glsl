#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

// Nebula, a pixel shader for SpriteBatch (whose own vertex shader gives the colour and texture coordinate).
// FadeFactor fades the colour to black as the nebula fades out; alphaFactor scales how opaque it is.
uniform vec4 ps_uniforms_vec4[1];
#define FadeFactor ps_uniforms_vec4[0].x
#define alphaFactor ps_uniforms_vec4[0].y

uniform sampler2D ps_s0;

varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
    color.rgb *= FadeFactor;
    color.a *= alphaFactor;
    gl_FragColor = color;
}
