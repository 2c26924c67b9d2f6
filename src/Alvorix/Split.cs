/*
 * Declares an empty marker interface and an empty struct that implements it.
 */
namespace Alvorix
{
    public interface Split
    {
    }

    public struct Terminal : Split
    {
    }
}
