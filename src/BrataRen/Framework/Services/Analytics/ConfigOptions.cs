namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// Bit flags for context reads; combine them with |, so Required | Nullable is 3.
    /// </summary>
    public static class ConfigOptions
    {
        public static readonly int None = 0;
        public static readonly int Required = 1;
        public static readonly int Nullable = 2;
    }
}
