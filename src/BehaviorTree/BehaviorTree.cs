/*
 * A minimal behaviour-tree framework: a MonoBehaviour subclass builds its node tree once in Start
 * and evaluates the root every frame that Check() allows. Selector and Sequence evaluate their
 * children in list order and fold the results into one NodeState, while leaf behaviour comes from
 * overriding Evaluate. Nodes share a scoped key/value store: reads and clears fall back up the
 * parent chain, but writes always land on the node they are called on.
 */
using System.Collections.Generic;
using UnityEngine;
 
namespace BehaviorTree
{
    public abstract class BehaviourTree : MonoBehaviour
    {
        /// <summary>
        /// Stays null until Start runs, so Update skips evaluation before then, and also for good
        /// if SetupTree returns null.
        /// </summary>
        private Node _root = null;
        protected abstract Node SetupTree();
        /// <summary>
        /// Subclasses override this to skip evaluation for a frame; the default lets the tree run
        /// every frame.
        /// </summary>
        public virtual bool Check() { return true; }
 
        protected void Start()
        {
            _root = SetupTree();
        }
 
        private void Update()
        {
            if (_root != null && Check())
                _root.Evaluate();
        }
    }
    
    public class Node
    {
        /// <summary>
        /// Only the composites write this; the base class never sets it.
        /// </summary>
        protected NodeState state;
        /// <summary>
        /// Set by the parent's constructor through _Attach; the root keeps null, which ends the
        /// upward searches in GetData and ClearData.
        /// </summary>
        public Node parent;
        protected List<Node> children = new List<Node>();
        
        private Dictionary<string, object> _dataContext = new Dictionary<string, object>();
       
        public Node()
        {
            parent = null;
        }
 
        /// <summary>
        /// Children are attached in list order, and composites evaluate them in that same order.
        /// </summary>
        public Node(List<Node> children)
        {
            foreach (Node child in children)
                _Attach(child);
        }
 
        private void _Attach(Node node)
        {
            node.parent = this;
            children.Add(node);
        }
 
        /// <summary>
        /// A node that doesn't override this always reports FAILURE.
        /// </summary>
        public virtual NodeState Evaluate() => NodeState.FAILURE;
 
        public void SetData(string key, object value)
        {
            // An existing key is overwritten, and only on this node, never on an ancestor.
            _dataContext[key] = value;
        }
 
        public object GetData(string key)
        {
            object value = null;
            // A key stored here with a null value returns null at once, without looking at
            // ancestors.
            if (_dataContext.TryGetValue(key, out value))
                return value;
 
            Node node = parent;
            while (node != null)
            {
                value = node.GetData(key);
                if (value != null)
                    return value;
                node = node.parent;
            }
            return null;
        }
 
        /// <summary>
        /// Removes the key only from the nearest node that holds it, searching upward, so a copy on
        /// a further ancestor survives; returns false when nothing up to the root has it.
        /// </summary>
        public bool ClearData(string key)
        {
            if (_dataContext.ContainsKey(key))
            {
                _dataContext.Remove(key);
                return true;
            }
 
            Node node = parent;
            while (node != null)
            {
                bool cleared = node.ClearData(key);
                if (cleared)
                    return true;
                node = node.parent;
            }
            return false;
        }
    }
    
    public class Selector : Node
    {
        public Selector() : base() { }
        public Selector(List<Node> children) : base(children) { }
 
        /// <summary>
        /// Stops at the first child that succeeds or is running, and later children aren't
        /// evaluated that frame. It fails only when every child fails, which includes having no
        /// children.
        /// </summary>
        public override NodeState Evaluate()
        {
            foreach (Node node in children)
            {
                switch (node.Evaluate())
                {
                    case NodeState.FAILURE:
                        continue;
                    case NodeState.SUCCESS:
                        state = NodeState.SUCCESS;
                        return state;
                    case NodeState.RUNNING:
                        state = NodeState.RUNNING;
                        return state;
                    default:
                        continue;
                }
            }
            state = NodeState.FAILURE;
            return state;
        }
    }
    
    public class Sequence : Node
    {
        public Sequence() : base() { }
        public Sequence(List<Node> children) : base(children) { }
 
        /// <summary>
        /// A failing child ends the sequence at once, but a running child doesn't stop later
        /// children. For example, SUCCESS, RUNNING, SUCCESS yields RUNNING, and an empty sequence
        /// succeeds.
        /// </summary>
        public override NodeState Evaluate()
        {
            bool anyChildRunning = false;
 
            foreach (Node node in children)
            {
                switch (node.Evaluate())
                {
                    case NodeState.FAILURE:
                        state = NodeState.FAILURE;
                        return state;
                    case NodeState.SUCCESS:
                        continue;
                    case NodeState.RUNNING:
                        anyChildRunning = true;
                        continue;
                    default:
                        state = NodeState.SUCCESS;
                        return state;
                }
            }
 
            state = anyChildRunning ? NodeState.RUNNING : NodeState.SUCCESS;
            return state;
        }
    }
}
