// Stand-in for Civil 3D's gravity network as a whole (Autodesk.Civil.DatabaseServices.Network): the shortest
// path between two parts over the pipes and the structures that join them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Civil.DatabaseServices
{
    public abstract partial class Part
    {
        internal abstract IEnumerable<Part> ConnectedParts();
    }

    public partial class Pipe
    {
        internal override IEnumerable<Part> ConnectedParts() =>
            new[] { StartStructureId, EndStructureId }.Where(s => !s.IsNull).Select(s => (Part)s.Target);
    }

    public partial class Structure
    {
        internal override IEnumerable<Part> ConnectedParts() => Connected;
    }

    public partial class Network
    {
        /// <summary>The parts from the start part to the end part along the shortest run of pipe (plan lengths),
        /// the end part not listed; minLength gets the run's length. Throws when no path joins the two parts.</summary>
        public static ObjectIdCollection FindShortestNetworkPath(ObjectId startPartId, ObjectId endPartId, ref double minLength)
        {
            Func<Part, double> length = p => p is Pipe pipe ? pipe.Length2DCenterToCenter : 0;
            Part start = (Part)startPartId.Target, end = (Part)endPartId.Target;
            var dist = new Dictionary<Part, double> { [start] = length(start) };
            var prev = new Dictionary<Part, Part>();
            var open = new List<Part> { start };
            while (open.Count > 0 && !open.Contains(end))
            {
                Part part = open.OrderBy(p => dist[p]).First();
                open.Remove(part);
                foreach (Part next in part.ConnectedParts())
                {
                    double d = dist[part] + length(next);
                    if (dist.TryGetValue(next, out double old) && old <= d) continue;
                    dist[next] = d;
                    prev[next] = part;
                    open.Add(next);
                }
            }
            if (!dist.ContainsKey(end)) throw new InvalidOperationException("No path joins the two parts.");
            minLength = dist[end];
            var path = new List<ObjectId>();
            for (Part p = end; p != start; ) path.Insert(0, (p = prev[p]).ObjectId);
            return new ObjectIdCollection(path.ToArray());
        }
    }
}
