// Scene SG_PortScan: the page listing the ports SGConnect reports.
public static partial class Scenes
{
    static void SG_PortScan()
    {
        SceneKit.Make<SG_PortScan>();
    }
}
