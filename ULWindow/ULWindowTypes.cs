namespace ULWindow
{
    /// <summary>
    /// Risk classes by their place in IndexerClass and the ClassName strings.
    /// </summary>
    public static class OvClass
    {
        public const int STANDARD = 0;
        public const int NORMAL = 1;
        public const int PREFERRED = 2;
    }

    /// <summary>
    /// Premium and withdrawal modes by their place in IndexerMode and the ModePrem and ModeWith
    /// strings.
    /// </summary>
    public static class ModeIndex
    {
        public const int MODAL_PER_MONTH = 0;
        public const int MODAL_PER_QUARTER = 1;
        public const int MODAL_PER_YEAR = 2;
        public const int PAY_PER_YEAR = 3;
    }
}
