namespace BraviVex.Models
{
    /// <summary>
    /// Stress unit of the tension rows. MPa is the default and the unit the values are stored in.
    /// </summary>
    public enum UnitType
    {
        MPa,
        KgS
    }
}
