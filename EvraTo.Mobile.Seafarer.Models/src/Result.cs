/*
 * Wraps a payload of any type with a count and success flag.
 */
namespace EvraTo.Mobile.Seafarer.Models
{
    public class Result<T>
    {
        public T Results { get; set; }

        /// <summary>
        /// Nullable, yet starts at zero rather than null.
        /// </summary>
        public int? Count { get; set; } = 0;

        public bool Success { get; set; } = true;

    }
}
