#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

// GPU particles, pixel shader: the particle texture tinted by the particle's colour.
uniform sampler2D ps_s0;

varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
