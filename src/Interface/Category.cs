namespace Scripts.Asalt.Interface
{
    /// <summary>
    /// Test topics in menu order. The names are the PlayerPrefs keys of the topic scores.
    /// </summary>
    public enum Category
    {
        NATURAL_NUMBERS_0_1M,
        ADDITION_SUBSTRACTION,
        MULTIPLY,
        DIVISION,
        OPERATIONS_ORDER,
        FRACTIONS,
        GEOMETRY_ELEMENTS,
        MEASUREMENT_UNITS
    }
}
