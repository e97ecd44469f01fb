/*
 * Declares two event-handler delegate signatures and a static dictionary mapping string names to
 * integer counts.
 */
using System.Collections.Generic;

namespace VellaVo.ACADTools
{
    public delegate void SMObjectEventHandler(object sender);
    public delegate void DwgVarEventHandler(object sender, DwgVarEventArgs e);
}

class NameCountRegistry
{
    internal static Dictionary<string,int> NameCounts;
}
