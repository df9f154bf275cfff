// Stand-in for the Windows clipboard: it holds the last text put on it, in this process.
public static class Clipboard
{
    private static string s_text = "";

    public static void SetText(string text)
    {
        s_text = text;
    }

    public static string GetText()
    {
        return s_text;
    }
}
