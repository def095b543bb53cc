// ECUStatic is the older name of AppUtilities (src/AppUtilities.cs): the callers of this name get
// the same helpers, each member handing on to its AppUtilities counterpart.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelveFen
{
    /// <summary>
    /// Every member here is a thin pass-through with no logic of its own, so any behaviour change
    /// belongs in the helper it calls.
    /// </summary>
    public static class ECUStatic
    {
        /// <summary>
        /// Computed again on every read, since nothing is cached here.
        /// </summary>
        public static Version VersionNoBuild
        {
            get { return AppUtilities.GetMajorMinorVersion(); }
        }

        public static Version VersionBuild
        {
            get { return AppUtilities.GetMajorMinorBuildVersion(); }
        }

        public static List<TreeNode> GetAllNodes(TreeView treeView)
        {
            return treeView.GetAllNodes();
        }

        public static List<TreeNode> GetAllNodes(TreeNode treeNode)
        {
            return treeNode.GetAllNodes();
        }

        public static bool IsSomeOnScreen(int x, int y, int width, int height)
        {
            return AppUtilities.IsRectangleOnScreen(x, y, width, height);
        }

        /// <summary>
        /// Takes the control explicitly so callers keep their old signature while the work moves to
        /// the control extension.
        /// </summary>
        public static void InvokeIfRequired(Control control, MethodInvoker method)
        {
            control.InvokeOnUiThread(method);
        }

        /// <summary>
        /// Resistance of a pull-up input's sensor in ohms to the voltage the ECU reads.
        /// </summary>
        public static double ResistanceToVoltage(double resistanceOhm)
        {
            return AppUtilities.ConvertSensorValueToTemperature(resistanceOhm);
        }

        public static string EncodeBase36(int value)
        {
            return AppUtilities.ToBase36String(value, 0);
        }

        public static uint DecodeBase36(string value)
        {
            return AppUtilities.FromBase36String(value);
        }

        public static ushort[] byteArrayToUInt16Array(byte[] bytes)
        {
            return AppUtilities.ToUInt16Array(bytes);
        }

        public static uint[] byteArrayToUInt32Array(byte[] bytes)
        {
            return AppUtilities.ToUInt32Array(bytes);
        }

        /// <summary>
        /// No bounds check happens here, so each overload relies on the array having room from
        /// startIndex onward for the full width of the value type.
        /// </summary>
        public static void ToBytes(short value, byte[] byteArray, int startIndex)
        {
            AppUtilities.WriteLittleEndian(value, byteArray, startIndex);
        }

        public static void ToBytes(ushort value, byte[] byteArray, int startIndex)
        {
            AppUtilities.WriteLittleEndian(value, byteArray, startIndex);
        }

        public static void ToBytes(int value, byte[] byteArray, int startIndex)
        {
            AppUtilities.WriteLittleEndian(value, byteArray, startIndex);
        }

        public static void ToBytes(uint value, byte[] byteArray, int startIndex)
        {
            AppUtilities.WriteLittleEndian(value, byteArray, startIndex);
        }
    }
}
