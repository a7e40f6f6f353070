namespace System {
    /// <summary>
    /// Wrapper exposing the preferences storage in the System namespace.
    /// </summary>
    public class PlayerPrefs : ALNOMEX.PlayerPrefs {
    }
}
