/*
 * Builds a dependency graph over initializer coroutines, their declaring types and bundle-name
 * strings, then orders the nodes so each one comes after everything it depends on. Edges run from
 * a node to its dependency and are stored in the nested Digraph. TopologicalSort returns null if
 * it finds a cycle, found as a strongly connected component, or a required type with no provider.
 * CanRun lets a caller check at run time whether a node's direct dependencies are all in a
 * completed set. Nodes must be registered through AddInitializer or AddBundleName before sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SVInitializerGraph {

    /// <summary>
    /// Adjacency-list directed graph keyed by arbitrary objects; only vertices with at least one
    /// outgoing edge appear as keys in Successors.
    /// </summary>
    class Digraph {
        public Dictionary<object, List<object>> Successors { get; private set; }

        public Digraph() {
            this.Successors = new Dictionary<object, List<object>>();
        }

        public void AddEdge(object vertex, object successor) {
            List<object> successors = null;
            if (!Successors.TryGetValue(vertex, out successors)) {
                Successors[vertex] = successors = new List<object>();
            }
            successors.Add(successor);
        }

        /// <summary>
        /// Tarjan's algorithm: each vertex gets a discovery index and a low-link, and a vertex
        /// whose low-link equals its index roots a component, which is then popped from the stack.
        /// Vertices that are only successors are reached by recursion from a predecessor, and
        /// single-vertex components are returned too.
        /// </summary>
        public List<HashSet<object>> GetStronglyConnectedComponents() {
            int index = 0;
            Stack<object> stack = new Stack<object>();
            Dictionary<object, int> vertexToIndex = new Dictionary<object, int>();
            Dictionary<object, int> vertexToLowLink = new Dictionary<object, int>();
            List<HashSet<object>> sccs = new List<HashSet<object>>();
            foreach (object vertex in Successors.Keys) {
                if (!vertexToIndex.ContainsKey(vertex)) {
                    StrongConnect(sccs, vertex, ref index, stack, vertexToIndex, vertexToLowLink);
                }
            }
            return sccs;
        }

        private void StrongConnect(List<HashSet<object>> sccs, object v, ref int index, Stack<object> stack, Dictionary<object, int> vertexToIndex, Dictionary<object, int> vertexToLowLink) {
            vertexToIndex[v] = index;
            vertexToLowLink[v] = index;
            index++;
            stack.Push(v);

            if (Successors.ContainsKey(v)) {
                foreach (var successor in Successors[v]) {
                    if (!vertexToIndex.ContainsKey(successor)) {
                        StrongConnect(sccs, successor, ref index, stack, vertexToIndex, vertexToLowLink);
                        vertexToLowLink[v] = Math.Min(vertexToLowLink[v], vertexToLowLink[successor]);
                    } else if (stack.Contains(successor)) {
                        vertexToLowLink[v] = Math.Min(vertexToLowLink[v], vertexToIndex[successor]);
                    }
                }
            }

            if (vertexToLowLink[v] == vertexToIndex[v]) {
                HashSet<object> scc = new HashSet<object>();
                // Pop until v itself comes off; everything above it on the stack was discovered
                // from v and shares its component.
                while (stack.Count > 0) {
                    var successor = stack.Pop();
                    scc.Add(successor);
                    if (v == successor) {
                        break;
                    }
                }
                sccs.Add(scc);
            }
        }
    }

    Digraph graph = new Digraph();
    HashSet<Type> typesProvided = new HashSet<Type>();
    HashSet<Type> typesRequired = new HashSet<Type>();
    HashSet<object> nodes = new HashSet<object>();


    public void AddInitializer(SVInitializerCoroutine initializer, params object[] dependencies) {
        // The declaring type becomes a node that depends on the initializer, so a dependency on a
        // Type waits for every initializer registered from that type.
        var type = initializer.Method.DeclaringType;
        nodes.Add(initializer);
        nodes.Add(type);
        AddEdge(type, initializer);
        typesProvided.Add(type);

        foreach (var d in dependencies) {
            SVInitializerCoroutine dcoroutine = d as SVInitializerCoroutine;
            // A dependency is either a Type or a coroutine, whose declaring type is recorded as
            // required; anything else throws.
            var dtype = (d as Type) ?? (dcoroutine != null ? dcoroutine.Method.DeclaringType : null);
            if (dtype == null)
                throw new System.ArgumentException("Each dependency must be either a Type or a SVStartupCoroutine.");

            typesRequired.Add(dtype);
            if (dtype!=null)
                nodes.Add(dtype);
            if (dcoroutine != null)
                nodes.Add(dcoroutine);
            AddEdge(type, dtype);
            // AddEdge ignores null, so when d is a Type the two coroutine edges are skipped.
            AddEdge(type, dcoroutine);
            AddEdge(initializer, dtype);
            AddEdge(initializer, dcoroutine);
        }
    }

    public void AddBundleName(string bundleName, params string[] dependencies) {
        nodes.Add(bundleName);
        if (dependencies != null) {
            foreach (var d in dependencies) {
                nodes.Add(d);
                AddEdge(bundleName, d);
            }
        }
    }

    private void AddEdge(object node,object dependency) {
        if (dependency == null || node == null)
            return;
        graph.AddEdge(node, dependency);
    }

    public List<object> TopologicalSort() {
        var allCycles = graph.GetStronglyConnectedComponents();
        List<HashSet<object>> cycles = new List<HashSet<object>>();
        foreach (var cycle in allCycles) {
            // Only components of two or more vertices count as cycles here.
            if (cycle.Count > 1)
                cycles.Add(cycle);
        }
        
        if (cycles.Count > 0) {
            return null;
        }


        // A Type named as a dependency with no initializer registered from it has no provider, so
        // sorting fails.
        var issues = typesRequired.Except(typesProvided).ToList();

        if (issues.Count > 0) {
            return null;
        }

        var sortList = new List<object>();

        var visited = new HashSet<object>();
        var visitList = new List<object>();
        Action<object> visit = null;
        // Appends the node to the output, then rescans all nodes and queues each one that is not
        // yet visited or queued and whose successors are all visited.
        visit = delegate(object node) {
            if (visited.Contains(node))
                return;
            visitList.Remove(node);
            visited.Add(node);
            sortList.Add(node);
            List<object> list;
            foreach (var potential in nodes) {
                if (!visited.Contains(potential) && !visitList.Contains(potential) && graph.Successors.TryGetValue(potential, out list)) {
                    bool okay = true;
                    foreach (var elem in list) {
                        if (!visited.Contains(elem)) {
                            okay = false;
                            break;
                        }
                    }
                    if (okay)
                        visitList.Add(potential);
                }
            }
        };

        // Seed the queue with nodes that depend on nothing. Example: AddBundleName("b", "a") gives
        // nodes b and a with edge b to a; a is seeded, visiting a queues b, and the result is [a,
        // b].
        foreach (var node in nodes) {
            List<object> list;
            if (!graph.Successors.TryGetValue(node, out list))
                visitList.Add(node);
        }

        while (visitList.Count > 0) {
            visit(visitList[0]);
        }
        return sortList;
    }

    /// <summary>
    /// A Type yields its invariant string; any other value is treated as a coroutine and named by
    /// its declaring type's full name plus its method name.
    /// </summary>
    public static string NodeName(object s) {
        SVInitializerCoroutine coroutine = s as SVInitializerCoroutine;
        Type type = s as Type;
        if (type != null)
            return type.ToStringInvariant();
        return coroutine.Method.DeclaringType.FullName + "." + coroutine.Method.Name;
    }
    /// <summary>
    /// Returns true if next is already completed, has no recorded dependencies, or has every direct
    /// dependency in completedList; indirect dependencies are not checked.
    /// </summary>
    public bool CanRun(HashSet<object> completedList, object next) {
        List<object> list;
        if (!completedList.Contains(next)) {
            if (graph.Successors.TryGetValue(next, out list)) {
                foreach (var elem in list) {
                    if (!completedList.Contains(elem))
                        return false;
                }
            }
        }
        return true;
    }
}
