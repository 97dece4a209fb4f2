namespace Communication
{
    /// <summary>
    /// Unit factors shared by the parameter groups.
    /// </summary>
    public static class BaseDA
    {
        /// <summary>
        /// Factor of the kilo units (kN/s beside N/s).
        /// </summary>
        public const double TEN_3 = 1000;
    }
}
