// Stand-in for NGUI's UILabel, written from the calls in src/; not NGUI's code.

/// <summary>
/// A text widget. The text is kept as given, NGUI markup such as "[b]" included.
/// </summary>
public class UILabel : UIWidget
{
    public string text = "";
}
