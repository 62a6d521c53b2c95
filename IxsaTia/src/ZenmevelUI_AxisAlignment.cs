/*
 * Pairs one fixed axis with an alignment type that can be changed later.
 */
namespace IxsaTia
{
    public class ZenmevelUI_AxisAlignment
    {
        public readonly ZenmevelUI_Axis Axis;
        public ZenmevelUI_AxisAlignmentType Type;

        public ZenmevelUI_AxisAlignment( ZenmevelUI_Axis Axis )
        {
            this.Axis = Axis;
        }
    }
}
