/*
 * Marker attribute for fields; it carries no data or behaviour of its own.
 */
using UnityDebug = UnityEngine.Debug;
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {}
