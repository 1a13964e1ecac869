/*
 * Namespaces that files of src/ name in their usings and that hold none of the game's classes.
 */
namespace Berry.Common { }
namespace Berry.SimpleRenderer { }
namespace Berry.CustomSpriteAnimation { }
namespace Match3 { }
namespace Tweening { }
