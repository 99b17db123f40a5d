/*
 * Distinguishes sharing a whole screen from sharing one window.
 */
namespace IxraVan
{
    public enum ShareableWindowType
    {
        Screen,
        Window
    }
}
