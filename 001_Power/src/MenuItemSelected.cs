namespace Power
{
    /// <summary>
    /// Called when a menu item is selected (clicked, or chosen with the select input).
    /// </summary>
    public delegate void MenuItemSelected();
}
