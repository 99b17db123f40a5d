namespace Fenlario.NET.Sdk.ConnectionDetection
{
    internal class ProductId
    {
        public static bool IsPanaCast20(int productId)
        {
            // Inclusive range check, so 0x3020 and 0x302F are both true and 0x3030 is false.
            return productId is >= 0x3020 and <= 0x302f;
        }
    }
}
