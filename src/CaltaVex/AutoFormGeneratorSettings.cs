namespace CaltaVex
{
    /// <summary>
    /// Spacing used by AutoFormGenerator.ArangeControls inside and between the group boxes, in
    /// pixels: the first item starts GroupBoxContentTopPad below the box top (room for the title),
    /// the box ends GroupBoxContentBottomPad below its last item, and GroupBoxSpacing separates boxes.
    /// The first two are the row height and gap of LayoutConstants.
    /// </summary>
    public static class AutoFormGeneratorSettings
    {
        public static int GroupBoxContentTopPad { get { return ScaleManager.ScaleInt(LayoutConstants.RowHeight); } }

        public static int GroupBoxContentBottomPad { get { return ScaleManager.ScaleInt(LayoutConstants.ColumnGap); } }

        public static int GroupBoxSpacing { get { return ScaleManager.ScaleInt(LayoutConstants.ColumnGap); } }
    }
}
