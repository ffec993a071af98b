using System;
using System.Linq;

namespace GenericProjectCloner
{
    //
    // Summary:
    //     Value types being used for node display
    public enum TreeNodeExType
    {
        //
        // Summary:
        //     Default, no type is specifed
        None,
        //
        // Summary:
        //     Value type is string
        String,
        //
        // Summary:
        //     Value type is an existing value from the project
        Value,
        //
        // Summary:
        //     Value type is a path to existing file that must be copied to the new project
        Path
    }

}
