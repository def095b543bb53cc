/*
 * Keeps one process-wide UI scale factor, usually set from a form's horizontal DPI divided by 96,
 * and scales integers, sizes and floats by it. GetScale returns the override when one is set,
 * otherwise the stored scale. All the scaling helpers read it through GetScale. SetScale notifies
 * subscribers with the new value, but setting an override raises no notification.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public static class ScaleManager
{
    private static EventHandler<float> scaleChanged;

    private static float? scaleOverride;

    private static float scale = 1f;

    private static bool initialized = false;

    public static float GetScale()
    {
        return GetScaleOverride() ?? scale;
    }

    public static void SetScale(float value)
    {
        scale = value;
        scaleChanged?.Invoke(null, value);
    }

    public static void InitializeFromForm(Form form)
    {
        using (Graphics graphics = form.CreateGraphics())
        {
            // A DpiX of 144 gives a scale of 144 / 96 = 1.5.
            float num = graphics.DpiX / 96f;
            SetScale(num);
        }

        initialized = true;
    }

    public static void AddScaleChanged(EventHandler<float> handler)
    {
        EventHandler<float> current = scaleChanged;
        while (true)
        {
            EventHandler<float> expected = current;
            // This is a lock-free subscribe: if another thread replaced the delegate between the
            // read and the exchange, CompareExchange returns that newer delegate and the loop
            // retries with it.
            current = System.Threading.Interlocked.CompareExchange(ref scaleChanged, (EventHandler<float>)Delegate.Combine(expected, handler), expected);
            if (current != expected)
            {
                continue;
            }

            break;
        }
    }

    public static void RemoveScaleChanged(EventHandler<float> handler)
    {
        EventHandler<float> current = scaleChanged;
        while (true)
        {
            EventHandler<float> expected = current;
            // Same retry loop as AddScaleChanged, removing the handler from whichever delegate is
            // current.
            current = System.Threading.Interlocked.CompareExchange(ref scaleChanged, (EventHandler<float>)Delegate.Remove(expected, handler), expected);
            if (current != expected)
            {
                continue;
            }

            break;
        }
    }

    public static int ScaleInt(int value)
    {
        // Math.Round rounds halves to even, so at scale 1.5 a value of 3 becomes 4.5 and then 4,
        // while 5 becomes 7.5 and then 8.
        return (int)Math.Round((double)((float)value * GetScale()));
    }

    public static Size ScaleSize(Size size)
    {
        return new Size((int)Math.Round((double)((float)size.Width * GetScale())), (int)Math.Round((double)((float)size.Height * GetScale())));
    }

    public static float ScaleFloat(float value)
    {
        return value * GetScale();
    }

    public static float? GetScaleOverride()
    {
        return scaleOverride;
    }

    public static void SetScaleOverride(float? value)
    {
        scaleOverride = value;
    }
}
