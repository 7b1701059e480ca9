namespace UI.Popups
{
    /// <summary>
    /// The answers a modal popup hands to its callback when it closes.
    /// </summary>
    public static class ModalPopup
    {
        public static class Result
        {
            public const int Ok = 0;
            public const int Cancel = 1;
        }
    }
}
