/*
 * Groups three lists into one object, each starting empty rather than null: commands, commands
 * with special arguments, and console names.
 */
using System.Collections.Generic;

namespace DorreTia.Utility
{
    public class NamedPipeTransferItem
    {
        public List<CliCmd> cmds { get; set; } = new List<CliCmd>();
        public List<CliCmd> cmdsSpecialArgs { get; set; } = new List<CliCmd>();
        public List<string> consoles { get; set; } = new List<string>();
    }
}
