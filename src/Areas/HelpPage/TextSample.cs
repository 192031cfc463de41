namespace Task1API.Areas.HelpPage
{
    /// <summary>
    /// This represents a preformatted text sample on the help page.
    /// </summary>
    public class TextSample
    {
        public TextSample(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
