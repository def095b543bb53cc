using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ImageResources
{
    private static ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    internal static ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceMan, null))
        {
            ResourceManager resourceManager = new ResourceManager(StringLookup.GetString(-766191273), System.Reflection.Assembly.GetExecutingAssembly());
            resourceMan = resourceManager;
        }
        return resourceMan;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo value)
    {
        resourceCulture = value;
    }

    internal static Bitmap GetBitmap1()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191262), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap2()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191352), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap3()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191334), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap4()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191323), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap5()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191308), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap6()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191165), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap7()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191127), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap8()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191112), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap9()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191218), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap10()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191203), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap11()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191197), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap12()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191030), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap13()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191013), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap14()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191005), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap15()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191092), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap16()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191074), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap17()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191057), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap18()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766191049), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap19()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190896), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap20()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190866), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap21()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190850), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap22()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190969), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap23()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190941), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap24()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190925), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap25()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190780), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap26()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190763), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap27()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190745), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap28()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190839), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap29()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190830), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap30()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190788), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap31()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190641), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap32()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190625), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap33()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190624), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap34()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190605), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap35()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190714), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap36()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190680), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap37()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190660), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap38()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190522), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap39()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190496), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap40()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190582), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap41()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190563), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap42()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190545), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap43()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190542), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap44()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190370), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap45()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190356), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap46()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190340), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap47()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190453), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap48()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190437), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap49()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190423), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap50()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190403), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap51()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190261), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap52()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190255), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap53()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190225), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap54()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190209), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap55()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190322), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap56()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190307), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap57()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190290), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap58()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190285), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap59()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190120), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap60()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190097), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap61()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190091), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap62()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190204), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap63()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190167), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap64()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190145), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap65()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190003), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap66()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189996), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap67()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189956), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap68()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190075), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap69()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766190048), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap70()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189879), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap71()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189862), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap72()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189854), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap73()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189938), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap74()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189924), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap75()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189907), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap76()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189902), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap77()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189736), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap78()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189716), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap79()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189698), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap80()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189810), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap81()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189794), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap82()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189791), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap83()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189771), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap84()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189627), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap85()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189600), resourceCulture);
        return (Bitmap)obj;
    }

    internal static UnmanagedMemoryStream GetResourceStream()
    {
        return GetResourceManager().GetStream(StringLookup.GetString(-766189684), resourceCulture);
    }

    internal static Bitmap GetBitmap87()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189689), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap88()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189675), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap89()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766189640), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap90()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766205880), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap91()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766205881), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap92()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766205848), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap93()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766205851), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap94()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766205837), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap95()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766205948), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap96()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766205931), resourceCulture);
        return (Bitmap)obj;
    }

    internal static Bitmap GetBitmap97()
    {
        object obj = GetResourceManager().GetObject(StringLookup.GetString(-766205913), resourceCulture);
        return (Bitmap)obj;
    }
}
