/*
 * Keeps a string-keyed map of SvgElement objects plus two shared element slots that SvgDocument
 * reads. SetElement overwrites an existing key, GetElement throws KeyNotFoundException for a
 * missing one, and RemoveElement ignores absent keys.
 */
using System;
using System.Collections.Generic;
namespace Controls
{
    class ElementRegistry
    {
        private Dictionary<string, SvgElement> elements;
        /// <summary>
        /// Returns the live dictionary, so changes made through it affect later lookups.
        /// </summary>
        public Dictionary<string, SvgElement> Index()
        {
            return this.elements;
        }
        public SvgElement pendingElement;
        public SvgElement transformTarget;
        public ElementRegistry()
        {
            this.elements = new Dictionary<string, SvgElement>();
        }
        public void SetElement(string key, SvgElement value)
        {
            this.elements[key] = value;
        }
        public SvgElement GetElement(string key)
        {
            return this.elements[key];
        }
        public void RemoveElement(string key)
        {
            if (this.elements.ContainsKey(key))
                this.elements.Remove(key);
        }
    }
}
