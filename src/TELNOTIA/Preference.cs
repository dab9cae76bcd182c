/*
 * Plain record pairing an id and a name with a string value.
 */
namespace TELNOTIA
{
    class Preference
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
