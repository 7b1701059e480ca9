/*
 * Namespaces that the game's files import but that hold none of this project's types, and those of
 * libraries the game imports without calling any of their members; declared here so those using
 * lines resolve.
 */
namespace Core.Commands { }
namespace Core.Data { }
namespace Core.Environment { }
namespace Core.IAP { }
namespace Core.Logging { }
namespace Core.Extensions { }
namespace Core.Managers { }
namespace Core.Manager { }
namespace Core.Messaging { }
namespace Core.Personalising { }
namespace Core.Plugin { }
namespace Core.SceneFading { }
namespace Core.Platform.Parsing { }
namespace Core.Popups { }
namespace Core.Transitions { }
namespace Core.Utils.Environment { }
namespace CupGame.Levels.Unlockable { }
namespace UI.Timer { }
namespace Core.VideoPlayer { }
namespace Core.Visitor { }
namespace Evrario.Accel { }
namespace Evrario.Audio { }
namespace Evrario.Billing { }
namespace Evrario.ChatSystem { }
namespace Evrario.Competitions { }
namespace Evrario.Data { }
namespace Evrario.Monetisation { }
namespace Evrario.Platform { }
namespace Evrario.Purchasing { }
namespace Evrario.Rendering { }
namespace Evrario.Tween { }
namespace DG.Tweening { }
namespace Stores { }
