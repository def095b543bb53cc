using System;
using System.Numerics;
using System.Windows.Forms;

namespace FenleLin.Dialogs
{
    /// <summary>
    /// Sets how the ECU is mounted (the rotation its accelerometer readings are turned by) as
    /// roll, pitch and yaw in degrees, kept as a quaternion.
    /// </summary>
    public class ECU3DRotationDialog : Form
    {
        private readonly NumericUpDown rollBox;
        private readonly NumericUpDown pitchBox;
        private readonly NumericUpDown yawBox;

        public ECU3DRotationDialog()
        {
            Text = "ECU mounting orientation";
            int y = 12;
            rollBox = DialogLayout.AddNumberRow(this, ref y, "Roll (degrees)", -180, 180, 0, 1);
            pitchBox = DialogLayout.AddNumberRow(this, ref y, "Pitch (degrees)", -90, 90, 0, 1);
            yawBox = DialogLayout.AddNumberRow(this, ref y, "Yaw (degrees)", -180, 180, 0, 1);
            DialogLayout.AddButtons(this, y, null);
        }

        public void SetFromQuaternation(float x, float y, float z, float w)
        {
            Quaternion q = new Quaternion(x, y, z, w);
            // A zero quaternion cannot be normalized, so it is read as no rotation.
            if (q.Length() == 0)
                q = Quaternion.Identity;
            q = Quaternion.Normalize(q);

            // The inverse of Quaternion.CreateFromYawPitchRoll (yaw about Y, pitch about X, roll
            // about Z).
            double sinPitch = 2.0 * (q.W * q.X - q.Y * q.Z);
            // Rounding can push sinPitch just past ±1, where Asin gives NaN, so the pitch is
            // pinned at ±90° there.
            double pitch = Math.Abs(sinPitch) >= 1 ? Math.PI / 2 * Math.Sign(sinPitch) : Math.Asin(sinPitch);
            double yaw = Math.Atan2(2.0 * (q.W * q.Y + q.X * q.Z), 1 - 2.0 * (q.X * q.X + q.Y * q.Y));
            double roll = Math.Atan2(2.0 * (q.W * q.Z + q.X * q.Y), 1 - 2.0 * (q.X * q.X + q.Z * q.Z));

            SetBox(rollBox, roll);
            SetBox(pitchBox, pitch);
            SetBox(yawBox, yaw);
        }

        public Quaternion GetQuaternation()
        {
            // Yaw, pitch and roll are passed in this order to match the inverse in
            // SetFromQuaternation.
            return Quaternion.CreateFromYawPitchRoll(ToRadians(yawBox), ToRadians(pitchBox), ToRadians(rollBox));
        }

        private static void SetBox(NumericUpDown box, double radians)
        {
            // The angle is rounded to one decimal to match the boxes, then clamped because
            // box.Value throws outside its range.
            decimal degrees = (decimal)Math.Round(radians * 180.0 / Math.PI, 1);
            box.Value = Math.Min(box.Maximum, Math.Max(box.Minimum, degrees));
        }

        private static float ToRadians(NumericUpDown box)
        {
            return (float)((double)box.Value * Math.PI / 180.0);
        }
    }
}
