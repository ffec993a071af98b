namespace GenericProjectCloner
{
    /// <summary>
    /// Types of projects
    /// </summary>
    public enum XmlType
    {
        /// <summary>
        /// Generic type of C/C++ projects
        /// </summary>
        Generic,
        /// <summary>
        /// IAR projects
        /// </summary>
        IAR,
        /// <summary>
        /// KDS projects
        /// </summary>
        KDS
    }

}
