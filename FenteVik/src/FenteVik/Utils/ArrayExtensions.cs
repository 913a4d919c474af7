/*
 * An extension that treats a null array and a zero-length array alike.
 */
namespace FenteVik.Utils
{
    public static class ArrayExtensions
    {
        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }
    }
}
