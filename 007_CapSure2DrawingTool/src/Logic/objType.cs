namespace CapSure2.DrawingTool.Logic
{
    /// <summary>
    /// Represents the difference drawing tool draw's item type.
    /// </summary>
    public enum objType : int
    {
        /// <summary>
        /// The default or unknown object type.
        /// </summary>
        None,

        /// <summary>
        /// The pointer object type.
        /// </summary>
        PointerLineObject,

        /// <summary>
        /// The arrow object type.
        /// </summary>
        ArrowCappedLineObject,

        /// <summary>
        /// The arrow with an extension of delimitation object type.
        /// </summary>
        ExtensionCappedLineObject,

        /// <summary>
        ///  The arrow object type with some extensions marking the end of the line.
        /// </summary>
        ExtensionCappedSpaceObject,

        /// <summary>
        ///  The ellipse object type is used to draw customizable ellipses
        /// or circles with a label on the border.
        /// </summary>
        EllipseObject,

        /// <summary>
        /// The rectangle object type is used to draw customizable quadrilateral
        /// that can have a label at the top of it.
        /// </summary>
        RectangleObject,

        /// <summary>
        /// Values are implicit and sequential from None = 0, so DynamicText is 7. Inserting a
        /// member earlier renumbers every later one wherever numbers are stored.
        /// </summary>
        DynamicText,
        PathMeasureObject,
        StaticLabel,
        StaticDate
    }
}
