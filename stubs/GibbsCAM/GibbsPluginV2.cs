// Plain stand-in for the CAM host's plug-in interface: not the real host's assembly. It has only the
// members that a plug-in implements and the stand-in host (Program.cs) calls.
using System;

namespace GibbsCAM
{
    public interface GibbsPluginV2
    {
        int Init_Plugin(ref string label);
        int Unload(int dispatchID);
        int Dispatch(int dispatchID);
        int GetInfo(int dispatchID, int command, ref IntPtr data1, ref IntPtr data2);
        int GetPluginString(int command, ref string display_name);
    }
}
