namespace Entity.Attribute
{
    /// <summary>
    /// Marks a method that needs elevated rights to run.
    /// </summary>
    public class UACMethodAttribute : System.Attribute
    {
    }
}
