// Stands in for Java com.garveren.gdt.act.GarverenGDTAction (GDT action logger); keeps the logged lines in Logged.
using System.Collections.Generic;

namespace StubsAndroid
{
    [JavaClass("com.garveren.gdt.act.GarverenGDTAction")]
    public static class GDTActionStub
    {
        public static readonly List<string> Logged = new List<string>();

        public static void LogAction(string action)
        {
            Logged.Add(action);
        }

        public static void LogAction(string action, object json)
        {
            Logged.Add(action + " " + json);
        }
    }
}
