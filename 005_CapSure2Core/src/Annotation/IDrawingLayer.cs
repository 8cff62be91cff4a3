/*
 * Contract for attaching and detaching a drawing layer's canvas.
 */
namespace CapSure2.Core.Annotation
{
    public interface IDrawingLayer
    {
        void BindCanvas();
        void UnbindCanvas();
    }
}
