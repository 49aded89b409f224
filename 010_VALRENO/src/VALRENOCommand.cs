using System;
using System.Collections.Generic;

namespace VALRENO
{
    public class VALRENOCommand
    {
        protected string _name;

        private List<VALRENOCommand> _groupedCommands;

        public virtual string Name
        {
            get
            {
                if (_name == null)
                {
                    // Derived once from ToString(). The namespace is cut, then a trailing
                    // "Command" suffix is removed, so VALRENO.MoveCommand gives Move. Overriding
                    // ToString changes the result.
                    string typeName = ToString().Remove(0, ToString().LastIndexOf('.') + 1);
                    _name = typeName.EndsWith("Command", StringComparison.Ordinal) ? typeName.Substring(0, typeName.Length - "Command".Length) : typeName;
                }

                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public List<VALRENOCommand> GroupedCommands
        {
            get
            {
                // Created on first access, so callers never get null.
                if (_groupedCommands == null)
                {
                    _groupedCommands = new List<VALRENOCommand>();
                }

                return _groupedCommands;
            }
        }

        public virtual Boolean Execute()
        {
            return true;
        }

        public virtual void UnExecute()
        {
        }

        /// <summary>
        /// Will the call continue to look for a command to Merge with
        /// </summary>
        /// <returns>Try to Merge with another command not after this one</returns>
        public virtual bool MergeWithLastCommand(VALRENOCommand lastCommand, DateTime lastCommandTime)
        {
            // Default false: this command never merges with the previous one.
            return false;
        }
    }
}
