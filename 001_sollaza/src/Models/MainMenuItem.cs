/*
 * Menu entry holding display name, icon and a type string.
 */
using System;

namespace sollaza.Models
{
    public class MainMenuItem
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Type { get; set; }
    }
}
