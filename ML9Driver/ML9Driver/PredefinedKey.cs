namespace ML9Driver
{
    /// <summary>
    /// A function a mouse button can be given: its name and the code sent to the mouse.
    /// </summary>
    public class PredefinedKey
    {
        public string id { get; set; }
        public string name { get; set; }
        public string code { get; set; }
        // the language key of name, kept as a button's title
        public string key { get; set; }
    }
}
