namespace ML9Driver
{
    /// <summary>
    /// A profile of a model; the last character of title is the profile number.
    /// </summary>
    public class RecordFiles
    {
        public string id { get; set; }
        public string title { get; set; }
    }
}
