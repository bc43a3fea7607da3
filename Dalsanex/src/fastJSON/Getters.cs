/*
 * Pairs a member's Name and lcName with a getter delegate for reading it.
 */
namespace fastJSON
{
    internal struct Getters
    {
        public string Name;
        public string lcName;
        public Reflection.GenericGetter Getter;
    }

}
