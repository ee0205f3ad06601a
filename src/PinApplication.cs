namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// A specific application pinned by the user.
    /// </summary>
    public class PinApplication
    {
        /// <summary>
        /// Display name of the application.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The name of the executable file of the application, e.g. "notepad.exe".
        /// </summary>
        public string ApplicationExe { get; set; }
    }
}
