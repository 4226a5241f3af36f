// Stand-in for WMI (System.Management), whose searcher Mono does not implement. It holds only what
// the panel service calls: the query "Select * from Win32_BaseBoard" answers one baseboard whose
// ConfigOptions are the ';'-separated entries of the environment variable BASEBOARD_CONFIG_OPTIONS,
// and no baseboard when that variable is not set. Referenced only where '$(OS)' != 'Windows_NT'.
namespace System.Management
{
    using System.Collections.Generic;

    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            this.query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (!string.Equals(this.query.Trim(), "Select * from Win32_BaseBoard", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("The WMI stand-in answers only Win32_BaseBoard: " + this.query);
            }

            var boards = new ManagementObjectCollection();
            string options = Environment.GetEnvironmentVariable("BASEBOARD_CONFIG_OPTIONS");
            if (options != null)
            {
                var board = new ManagementObject();
                board.Properties["ConfigOptions"] = options.Split(';');
                boards.Add(board);
            }

            return boards;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return this.Properties[propertyName]; }
        }
    }
}
