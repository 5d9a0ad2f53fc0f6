/*
 * Holds a major, minor and build number, filled by property setters or from an integer array.
 */
namespace ObveRex.DAOs
{
    public class Net2Version
    {
        public int major { get; set; }
        public int minor { get; set; }
        public int build { get; set; }
        public Net2Version()
        {
        }

        /// <summary>
        /// Example: {5, 2, 10} gives 5.2.10, {5, 2} leaves 0.0.0, and elements past the third are
        /// ignored.
        /// </summary>
        public Net2Version(int[] versions)
        {
            if (versions.Length >= 3)
            {
                this.major = versions[0];
                this.minor = versions[1];
                this.build = versions[2];
            }
        }
    }
}
