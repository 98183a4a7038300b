namespace QuanoRex.Util
{
    /// <summary>
    /// One application entry of the web interface's application list (listctechapplications.php)
    /// </summary>
    public class ApplicationInfoObject
    {
        public string Id { get; set; }
        public string ApplicationName { get; set; }
        public string Name_en { get; set; }
        public string Name_de { get; set; }
        public string Name_sv { get; set; }
        public string Name_es { get; set; }
        public string Name_it { get; set; }
        public string Name_fr { get; set; }
        public string Provider { get; set; }
        public string Version { get; set; }
        public string Filename { get; set; }
        public string DownloadURL { get; set; }
        public string InfoURL { get; set; }
        public string Extra1 { get; set; }
        public string Extra2 { get; set; }
        public string Extra3 { get; set; }
        public string Type { get; set; }
    }
}
