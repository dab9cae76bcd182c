namespace Lib
{
    // Where an item sits in a bar: menu items in SideMenu, footer buttons in ModalDialog
    public enum ItemAlignment
    {
        /// <summary>
        /// Left is 0, the value of a default ItemAlignment.
        /// </summary>
        Left,
        Center,
        Right
    }
}
