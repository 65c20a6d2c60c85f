// Stand-in for the plot tree library (PlotBehaviourTree): a sequence of action nodes that a
// PlotManager walks one node at a time, as the townspeople's routines need.
using System.Collections.Generic;
using System.Linq;

namespace PlotBehaviourTree {

    public abstract class PlotNode {
        public string Name;
        internal virtual IEnumerable<PlotNode> Leaves() { yield return this; }
    }

    public class SequencerNode : PlotNode {
        public readonly PlotNode[] Children;

        public SequencerNode(string name, params PlotNode[] children) {
            Name = name;
            Children = children;
        }

        internal override IEnumerable<PlotNode> Leaves() => Children.SelectMany(c => c.Leaves());
    }

    public class ActionNode : PlotNode {
        public string Action;
        public object[] Parameters;

        public ActionNode(string action, params object[] parameters) : this(action, action, parameters) { }

        public ActionNode(string name, string action, params object[] parameters) {
            Name = name;
            Action = action;
            Parameters = parameters;
        }
    }

    public class ExecutionResult {
        public bool Success;
        public ExecutionResult(bool success) { Success = success; }
    }

    /// <summary>
    /// Walks the tree's action nodes in order, runs times over. The current node is READY, then
    /// EXECUTING while its owner works on it, then DONE once Complete is called; TellMe then moves
    /// on to the next node, and after the last one sets Completed.
    /// </summary>
    public class PlotManager {
        public enum NodeState { STATE_READY, STATE_EXECUTING, STATE_DONE }

        public readonly Dictionary<PlotNode, NodeState> NodeAndState = new Dictionary<PlotNode, NodeState>();
        public PlotNode CurrentNode { get; private set; }
        public bool Completed { get; private set; }

        readonly List<PlotNode> nodes;
        readonly int runs;
        int index, run;

        public PlotManager(PlotNode root, int runs) {
            nodes = root.Leaves().ToList();
            this.runs = runs;
            Reset();
        }

        public void TellMe() {
            if (Completed || NodeAndState[CurrentNode] != NodeState.STATE_DONE) return;
            if (index + 1 < nodes.Count) Go(index + 1);
            else if (++run < runs) Go(0);
            else Completed = true;
        }

        public void Complete(ExecutionResult result) {
            NodeAndState[CurrentNode] = NodeState.STATE_DONE;
        }

        public void Reset() {
            run = 0;
            Completed = false;
            Go(0);
        }

        void Go(int i) {
            if (i == 0) foreach (var n in nodes) NodeAndState[n] = NodeState.STATE_READY;
            index = i;
            CurrentNode = nodes[i];
            NodeAndState[CurrentNode] = NodeState.STATE_READY;
        }
    }
}
