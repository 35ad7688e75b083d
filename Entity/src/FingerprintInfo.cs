namespace Entity
{
    /// <summary>
    /// Whether a fingerprint reader is present and where its software is or can be downloaded.
    /// </summary>
    public class FingerprintInfo
    {
        public bool HasFingerprint { get; set; }
        public string PathSoftware { get; set; }
        public string DownloadUrl { get; set; }
    }
}
