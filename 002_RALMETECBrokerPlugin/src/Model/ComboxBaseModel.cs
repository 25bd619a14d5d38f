/*
 * Holds three string properties naming display, value and key member paths, with no logic.
 */
using System.Dynamic;

namespace RALMETEC.Broker.Plugin.Model
{
    public class ComboxBaseModel
    {
        public string DisplayMemberPath { get; set; }
        public string ValueMemberPath { get; set; }
        public string KeyMemberPath { get; set; }
    }
}
