/*
 * Exposes Water.config, reloaded through SiteConfig.Load on every access.
 */
namespace EvreTix.Components
{
    public static class WaterModuleConfig
    {
        public static WaterConfig WaterConfig
        {
            get { return SiteConfig.Load<WaterConfig>("Water.config"); }
        }
    }
}
