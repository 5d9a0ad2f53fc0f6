/*
 * Carries an integer level and two strings with no validation; unset strings stay null and the
 * level stays zero.
 */
namespace App.Configuration
{
    public class ItemConfig
    {
        public int Level { get; set; }
        public string Title { get; set; }
        public string Label { get; set; }
    }
}
