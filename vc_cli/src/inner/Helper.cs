/*
 * Declares an empty class whose constructor takes no arguments.
 */
namespace inner
{
    class Helper
    {
        public Helper() { }
    }
}
