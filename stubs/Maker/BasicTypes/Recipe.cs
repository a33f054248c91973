// Stand-in for the maker's NanoMineral basic types (classification recipe): not the real product.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fei.Applications.NanoMineral.BasicTypes.Models
{
    /// <summary>A classification recipe of the reference database, for one SEM configuration.</summary>
    [DataContract]
    public class Recipe
    {
        public Recipe(string name, SystemConfiguration semConfiguration, IEnumerable<string> mineralNames)
        {
            Name = name;
            SemConfiguration = semConfiguration;
            MineralNames = new List<string>(mineralNames);
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public SystemConfiguration SemConfiguration { get; set; }
        [DataMember] public List<string> MineralNames { get; set; }
    }
}
