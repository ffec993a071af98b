/*
 * Holds one named string value in a Port's property table. Port.SetProperty creates it with a
 * lower-cased name, and afterwards only Value can change.
 */
using System;

namespace SerialSample
{
    public class PortProperty : IPortProperty
    {
		#region Properties
		private String name;
        public String Name
        {
            get { return name; }
            private set { name = value; }
        }
        private String value;
        public String Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
	     #endregion Properties
        public PortProperty(String name, String value) 
        {
            Name = name;
            Value = value;
        }
   
    }
}
