/*
 * Carries one error message string for a failed load.
 */
namespace IxraVan
{
    public class LoadError
    {
        public string ErrorMsg { get; set; }
    }
}
