namespace Power
{
    /// <summary>
    /// Called by a SliderBox with its new value whenever the slider moves.
    /// </summary>
    public delegate void SliderRatioCallback(float value);
}
