using System;
using Happy;
using Happy.GraphEditor;
using UnityEngine;

namespace Raltebex
{
    /// <summary>
    /// Asset containing information about a variable.
    /// </summary>
    public class VariableInfo: ScriptableObject
    {
        [SerializeField]
        private TypeReference _typeRef;

        [SerializeField]
        private string _description;

        /// <summary>
        /// New variables are public unless changed.
        /// </summary>
        [SerializeField]
        private bool _isPublic = true;

        /// <summary>
        /// The variable name is the asset's object name, so renaming the asset renames the
        /// variable.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this variable is visible to other scripts or not.
        /// </summary>
        public bool IsPublic
        {
            get { return _isPublic; }
            set { _isPublic = value; }
        }

        /// <summary>
        /// Gets or sets the description of this variable.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Stored as a TypeReference because Unity does not serialize System.Type.
        /// </summary>
        public Type DataType
        {
            get { return _typeRef.Type; }
            set { _typeRef = new TypeReference(value); }
        }
    }
}
