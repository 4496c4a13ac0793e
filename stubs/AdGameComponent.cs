// Stand-in for the phone's ad service (Microsoft.Advertising.Mobile.Xna): the ad service is not
// rebuilt, so the component and its banner show no ad.
using Microsoft.Xna.Framework;

namespace Microsoft.Advertising.Mobile.Xna
{
    public class DrawableAd
    {
    }

    public class AdGameComponent : GameComponent
    {
        public static AdGameComponent Current { get; private set; }

        public static void Initialize(Game game, string applicationId)
        {
            Current = new AdGameComponent(game);
        }

        private AdGameComponent(Game game)
            : base(game)
        {
        }

        public DrawableAd CreateAd(string adUnitId, Rectangle displayRectangle)
        {
            return new DrawableAd();
        }
    }
}
