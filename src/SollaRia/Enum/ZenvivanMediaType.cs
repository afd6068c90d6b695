/*
 * Distinguishes the two media kinds, video and photo, valued 0 and 1 in declaration order.
 */
namespace SollaRia.Enum
{
    public enum ZenvivanMediaType
    {
        video,
        photo
    }
}
