// Stand-in for libraries the game only imports (a `using` with no member used): plain; each namespace exists with one internal placeholder type so that the `using` resolves.
// DOTween, Master Audio, NaughtyAttributes, Nice Vibrations, UIEffect, GameAnalytics, SimpleJSON, BACKND, and the AWS Cognito Identity / Lambda
// namespaces (the other AWS namespaces come from the real AWSSDK packages).

namespace DG.Tweening { internal static class Placeholder { } }

namespace DarkTonic.MasterAudio { internal static class Placeholder { } }

namespace NaughtyAttributes { internal static class Placeholder { } }

namespace MoreMountains.NiceVibrations { internal static class Placeholder { } }

namespace Coffee.UIEffects { internal static class Placeholder { } }

namespace GameAnalyticsSDK { internal static class Placeholder { } }

namespace SimpleJSON { internal static class Placeholder { } }

namespace BackEnd { internal static class Placeholder { } }

namespace Amazon.CognitoIdentity { internal static class Placeholder { } }

namespace Amazon.Lambda.Model { internal static class Placeholder { } }
