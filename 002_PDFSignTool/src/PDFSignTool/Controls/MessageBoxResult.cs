namespace PDFSignTool.Controls
{
    public enum MessageBoxButtons
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel
    }

    public enum MessageBoxResult
    {
        Ok,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// A control that hands itself on as its own unit.
    /// </summary>
    public interface IUnit<out T>
    {
        T Unit { get; }
    }
}
