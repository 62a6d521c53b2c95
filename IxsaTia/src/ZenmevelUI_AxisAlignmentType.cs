namespace IxsaTia {
    /// <summary>
    /// This is used to do proportional X and Y calculations, for stuff like a box filling
    /// from the minimum computed Y to the maximum computed Y of the screen
    /// This lets you specify which is the min, or which is the max, and you'll get the opposite.
    /// THIS ONLY TAKES EFFECT IF THE POSITIONING MODE IS SET TO COMPUTED!
    /// </summary>
    public enum ZenmevelUI_AxisAlignmentType {
        /// <summary>
        /// MinimumOfScreen is 0 and so is the default alignment for this type.
        /// </summary>
        MinimumOfScreen,
        MiddleOfScreen,
        MaximumOfScreen
    } //ZenmevelUI_AxisAlignmentType
}
