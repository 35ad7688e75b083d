namespace Entity
{
    /// <summary>
    /// Enum form of AlertCategoryType: each member's name is one of its values.
    /// </summary>
    public enum AlertCategory
    {
        WarrantyPerformance
    }
}
