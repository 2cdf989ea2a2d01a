/*
 * Holds the shared state of one compile of a FractionClass. This state maps pins, getter nodes and
 * variables to emitted code or symbols, and keeps the list of generated function contexts and a
 * log that sets HasErrors. Node compilers get a ScriptWriter for each signal pin or getter node,
 * and it appends into lists owned here. They register output-pin symbols, which GetSymbolForPin
 * later resolves for the input pins connected to them. GetInlinedGetterCode joins the code of a
 * getter node and of the getters feeding it into one copied list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Raltebex;
using Raltebex.Graph;
using Happy.Utils;

namespace Raltebex
{
	public class ScriptCompilerContext
	{
		/// <summary>
		/// Filled lazily by GetSymbolForVariable, so each variable maps to a single symbol instance
		/// for the whole compile.
		/// </summary>
		private Dictionary<VariableInfo, ScriptSymbol> VariableToSymbol = new Dictionary<VariableInfo, ScriptSymbol>();
		/// <summary>
		/// Holds output pins registered through RegisterDataOutputPin, plus unconnected input pins
		/// that were given literal symbols.
		/// </summary>
		private Dictionary<FractionPin, ScriptSymbol> PinToSymbol = new Dictionary<FractionPin, ScriptSymbol>();
		private Dictionary<FractionPin, List<ScriptExpression>> _pinToCode = new Dictionary<FractionPin, List<ScriptExpression>>();
		private Dictionary<FractionNode, List<ScriptExpression>> _getterNodeToCode = new Dictionary<FractionNode, List<ScriptExpression>>();
		/// <summary>
		/// Caches the joined code per end node; a null value marks an entry whose code is still
		/// being built.
		/// </summary>
		private Dictionary<FractionNode, List<ScriptExpression>> _inlinedGetters = new Dictionary<FractionNode, List<ScriptExpression>>();
		private List<ScriptFunctionContext> _functions = new List<ScriptFunctionContext>();

		public ScriptCompilerContext(FractionClass classToCompile)
		{
			SourceClass = classToCompile;
		}

		public FractionClass SourceClass { get; private set; }
		public Dictionary<FractionPin, List<ScriptExpression>> PinToCode { get { return _pinToCode; } }
		public Dictionary<FractionNode, List<ScriptExpression>> GetterNodeToCode { get { return _getterNodeToCode; } }
		public IEnumerable<ScriptFunctionContext> Functions { get { return _functions; } }
		/// <summary>
		/// Set by Log on any Error or Exception entry; nothing here clears it again.
		/// </summary>
		public bool HasErrors { get; private set; }

		#region Logging

		private class NodeLogEntry
		{
			public LogType Logtype;
			public string Message;
			public FractionNode Node;
		}
		private List<NodeLogEntry> GlobalLog = new List<NodeLogEntry>();
		private Dictionary<FractionNode, List<NodeLogEntry>> NodeLog = new Dictionary<FractionNode, List<NodeLogEntry>>();

		/// <summary>
		/// Each public Log method records the entry through Log and also sends it to the Unity
		/// console with the node as context.
		/// </summary>
		public void LogException(System.Exception ex, FractionNode node = null)
		{
			Log(LogType.Exception, ex.Message, node);
			Debug.LogException(ex, node);
		}

		public void LogError(string message, FractionNode node = null)
		{
			Log(LogType.Error, message, node);
			Debug.LogError(message, node);
		}

		public void LogWarning(string message, FractionNode node = null)
		{
			Log(LogType.Warning, message, node);
			Debug.LogWarning(message, node);
		}

		public void LogInfo(string message, FractionNode node = null)
		{
			Log(LogType.Log, message, node);
			Debug.Log(message, node);
		}

		/// <summary>
		/// Every entry goes to GlobalLog, and entries with a node also go to that node's list,
		/// which is created on first use. Both logs hold the same entry object.
		/// </summary>
		private void Log(LogType logType, string message, FractionNode node)
		{
			// Check if it is an error
			if (logType == LogType.Error || logType == LogType.Exception)
			{
				HasErrors = true;
			}

			NodeLogEntry entry = new NodeLogEntry();
			entry.Logtype = logType;
			entry.Message = message;
			entry.Node = node;

			// Add to the node log if it has one
			if (node != null)
			{
				List<NodeLogEntry> entries = null;
				if (!NodeLog.TryGetValue(node, out entries))
				{
					entries = new List<NodeLogEntry>();
					NodeLog[node] = entries;
				}
				entries.Add(entry);
			}

			// Add to the global log
			GlobalLog.Add(entry);
		}

		#endregion

		/// <summary>
		/// Asking twice for the same pin gives two writers over the same list, so the second
		/// writer's code is appended after the first's rather than replacing it.
		/// </summary>
		public ScriptWriter GetScriptWriterForSignalPin(FractionPin pin)
		{
			List<ScriptExpression> list = null;
			if (!_pinToCode.TryGetValue(pin, out list))
			{
				list = new List<ScriptExpression>();
				_pinToCode.Add(pin, list);
			}
			return new ScriptWriter(list, this);
		}

		public ScriptWriter GetScriptWriterForGetterNode(FractionNode node)
		{
			List<ScriptExpression> list = null;
			if (!_getterNodeToCode.TryGetValue(node, out list))
			{
				list = new List<ScriptExpression>();
				_getterNodeToCode.Add(node, list);
			}
			return new ScriptWriter(list, this);
		}

		/// <summary>
		/// A second registration for the same pin overwrites the first.
		/// </summary>
		public void RegisterDataOutputPin(FractionPin pin, ScriptSymbol val)
		{
			PinToSymbol[pin] = val;
		}

		/// <summary>
		/// Returns null rather than an empty list when no writer was ever requested for the pin;
		/// GetCodeForGetterNode behaves the same way.
		/// </summary>
		public List<ScriptExpression> GetCodeForSignalPin(FractionPin pin)
		{
			List<ScriptExpression> code = null;
			_pinToCode.TryGetValue(pin, out code);
			return code;
		}

		public List<ScriptExpression> GetCodeForGetterNode(FractionNode node)
		{
			List<ScriptExpression> code = null;
			_getterNodeToCode.TryGetValue(node, out code);
			return code;
		}

		/// <summary>
		/// A connected input resolves to the symbol of its source output. An unconnected input gets
		/// a cached literal built from its own value, or an error if it cannot have a default
		/// value. Any other miss also logs an error, and the result is null.
		/// </summary>
		public ScriptSymbol GetSymbolForPin(FractionPin pin)
		{
			// NRE protection
			if (pin == null)
			{
				return null;
			}

			// Find the pin that represents the value
			FractionPin key = pin;
			if (pin.IsInput && pin.IsConnected)
			{
				// Only the first connection is used, even if the input has several.
				key = (FractionPin) pin.FirstConnectedPin;
			}

			// Attempt to get the associated symbol and register it
			ScriptSymbol symbol = null;
			if (!PinToSymbol.TryGetValue(key, out symbol))
			{
				if (pin.IsInput && !pin.IsConnected)
				{
					if (pin.CanHaveDefaultValue)
					{
						symbol = new ScriptSymbol(pin.DisplayName, SymbolType.Literal, pin.DataType, key);
						// On this branch pin equals key, so later calls find the literal in the
						// cache.
						PinToSymbol.Add(pin, symbol);
					}
					else
					{
						LogError("Missing input at pin \"" + pin.DisplayName + "\"", pin.Node);
					}
				}
				else
				{
					LogError("Trying to access unregistered output pin \"" + pin.DisplayName + "\"", pin.Node);
				}
			}

			return symbol;
		}

		/// <summary>
		/// Variables become Field symbols, created on first request with the variable's name and
		/// data type.
		/// </summary>
		public ScriptSymbol GetSymbolForVariable(VariableInfo variable)
		{
			ScriptSymbol symbol = null;
			if (!VariableToSymbol.TryGetValue(variable, out symbol))
			{
				symbol = new ScriptSymbol(variable.Name, SymbolType.Field, variable.DataType);
				VariableToSymbol.Add(variable, symbol);
			}
			return symbol;
		}

		/// <summary>
		/// The counter lives in the closure and restarts at zero for each call. Each time the
		/// generator invokes uniqueFunc, the next suffix (_1, _2 and so on) is appended to the
		/// string it is given.
		/// </summary>
		public string GetUniqueFunctionName(string desiredName)
		{
			int id = 0;
			System.Func<string, string> uniqueFunc = x =>
			{
				id++;
				return x + "_" + id.ToString();
			};
			return UniqueNameGenerator.GetUniqueNameForElement(Functions, x => x.Name, uniqueFunc, desiredName);
		}

		/// <summary>
		/// Names are only unique against contexts already registered, so register each context
		/// before asking for the next name.
		/// </summary>
		public void RegisterFunction(ScriptFunctionContext functionContext)
		{
			_functions.Add(functionContext);
		}

		public ScriptFunctionContext FindFunctionContext(string name)
		{
			// Returns the first context with that exact name, or null.
			return _functions.Find(x => x.Name == name);
		}

		public List<ScriptExpression> GetInlinedGetterCode(FractionNode getterEndNode)
		{
			List<ScriptExpression> code = null;
			if (!_inlinedGetters.TryGetValue(getterEndNode, out code))
			{
				// The key is reserved with null before building; the finished list then replaces
				// it.
				_inlinedGetters.Add(getterEndNode, null);
				code = CreateInlinedGetterCode(getterEndNode);
				_inlinedGetters[getterEndNode] = code;
			}
			// Callers always get fresh copies, so changing one inlined instance leaves the cached
			// list and the other copies untouched.
			return CopyCode(code);
		}

		/// <summary>
		/// Two passes: the first clones each expression and maps the original to its copy, and the
		/// second moves JumpTarget onto the copy. For [A, B] with B jumping to A, the result is
		/// [A', B'] with B' jumping to A'. Every jump target must lie inside the list, or the map
		/// lookup throws KeyNotFoundException.
		/// </summary>
		public List<ScriptExpression> CopyCode(List<ScriptExpression> code)
		{
			List<ScriptExpression> copies = new List<ScriptExpression>(code.Count);
			Dictionary<ScriptExpression, ScriptExpression> originalTocopyMap = new Dictionary<ScriptExpression, ScriptExpression>(code.Count);
			for (int i = 0; i < code.Count; i++)
			{
				ScriptExpression originalExpression = code[i];
				ScriptExpression copiedExpression = new ScriptExpression(originalExpression);
				copies.Add(copiedExpression);
				originalTocopyMap[originalExpression] = copiedExpression;
			}
			for (int i = 0; i < code.Count; i++)
			{
				ScriptExpression originalExpression = copies[i].JumpTarget;
				if (originalExpression != null)
				{
					copies[i].JumpTarget = originalTocopyMap[originalExpression];
				}
			}
			return copies;
		}

		/// <summary>
		/// An iterative post-order walk: each node's data inputs are scanned last to first, and a
		/// getter source is pushed and finished before the node's own code is appended. For inputs
		/// (a, b) fed by getters A and B, the result is B, A, then the end node. Nodes are not
		/// marked as visited, so a getter reached along two paths contributes its code twice.
		/// </summary>
		private List<ScriptExpression> CreateInlinedGetterCode(FractionNode getterEndNode)
		{
			// We will concatenate the code of this node and its first-in-line getter nodes
			List<ScriptExpression> concatenatedCode = new List<ScriptExpression>();

			// Make a stack of getter nodes to be processed
			Stack<NodePinIteratorPair> stack = new Stack<NodePinIteratorPair>();
			stack.Push(new NodePinIteratorPair(getterEndNode));
			while (stack.Count != 0)
			{
				// Peek from the stack
				NodePinIteratorPair pair = stack.Peek();
				FractionNode node = pair.Node;
				var inputPinIterator = pair.PinIterator;

				// Process the node until we find a sub-getter node to push to the stack
				while (inputPinIterator.MoveNext())
				{
					var inputPin = inputPinIterator.Current;

					// If connected, push the node to the stack and process it immediately
					if (inputPin.IsConnected)
					{
						// First connected node is safe to take as we're dealing exclusively with getter nodes
						var sourceNode = (FractionNode)inputPin.FirstConnectedPin.Owner;

						// A source that is not a getter is not inlined; the loop moves on to the
						// next pin.
						if (sourceNode.IsGetter)
						{
							stack.Push(new NodePinIteratorPair(sourceNode));
							// The break leaves this pair's iterator partway through, and the scan
							// resumes at the next pin once the pair is back on top.
							break;
						}
					}
				}

				// If the pair is still on top, all of its inputs have been processed
				if (stack.Peek() == pair)
				{
					// Retrieve code for item
					var code = GetCodeForGetterNode(node);
					// A getter with no emitted code adds nothing but is still popped.
					if (code != null)
					{
						// Append to the concatenated code
						concatenatedCode.AddRange(code);
					}

					// Remove top
					stack.Pop();
				}
			}


			return concatenatedCode;
		}

		/// <summary>
		/// Keeps the iterator with its node so that a node's pin scan can pause while a source node
		/// is processed.
		/// </summary>
		private class NodePinIteratorPair
		{
			public FractionNode Node;
			public IEnumerator<FractionPin> PinIterator;

			public NodePinIteratorPair(FractionNode node)
			{
				Node = node;
				// LINQ Reverse buffers the pins and yields them from last to first.
				PinIterator = ((IEnumerable<FractionPin>)node.DataInputs).Reverse().GetEnumerator();
			}
		}
	}
}
