namespace IxsaTia {
    /// <summary>
    /// Unknown is 0, so an element whose type was never set reads as Unknown.
    /// </summary>
    public enum ZenmevelUI_ElementType {
        Unknown,
        Button, //RectTransform, Image, Button
        ButtonSet, //RectTransform, Button
        Dropdown, //RectTransform, Dropdown
        Image, //RectTransform, Image
        ImageSet,
        InputField, //RectTransform, Image, InputField
        TextLabel, //RectTransform, Text
        Slider, //RectTransform, Image, Slider
        CustomUI, //RectTransform plus anything else imaginable
        DisappearingPanel,

        //NOT YET SUPPORTED:
        //ScrollView: RectTransform, Image, ScrollRect, ScrollBar x3?
        //Toggle: RectTransform, Image, Toggle
        //Canvas: Canvas, CanvasGroup, GraphicRaycaster
        //GraphicRaycaster
        //EventSystem, StandaloneInputModule
        //Animator (to Image)

        //Not going to bother with these:
        //Camera
        //AudioListener
        //RawImage: Image only appears to have one different property, which is what "ratio" it should have?
        //Navigation: This is a thing I don't really understand yet; a set of defaults to use for any enclosed button
    } //ZenmevelUI_ElementType
}
