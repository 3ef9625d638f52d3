/*
 * Holds a choice among named options as an index into the options list; Value reads and writes
 * that index as decimal text, while TextValue returns the matching option string.
 */
using System;
using System.Collections.Generic;

namespace DotS {
    public class EnumProperty : Property {

        private int current;
        private List<string> options;

        public override PropertyType Type {
            get {
                return PropertyType.ENUM;
            }
        }

        public override string Value {
            get {
                return current.ToString();
            }
            set {
                // Non-numeric text makes int.Parse throw before the range check runs.
                int index = int.Parse(value);
                // With three options only 0 to 2 pass; a rejected index leaves current unchanged.
                if (index < 0 || index >= options.Count) {
                    throw new IndexOutOfRangeException();
                }
                current = index;
            }
        }

        public override string TextValue {
            get {
                return options[current];
            }
        }

        public EnumProperty(byte number, string name, string description, PropertyAccess type, int current, List<string> options) : 
            base(number, name, description, type) {
            this.current = current;
            this.options = options;
        }

        public List<string> GetOptions() {
            return options;
        }
    }
}
