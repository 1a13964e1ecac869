/*
 * Namespaces that first-commit files name in their usings and that hold none of the classes
 * written so far.
 */
namespace Berry.Common { }
namespace Berry.SimpleRenderer { }
namespace Berry.CustomSpriteAnimation { }
namespace Match3 { }
namespace Tweening { }
