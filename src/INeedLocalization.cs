/*
 * A class that reads localization keys of its own names them, so that they can be checked.
 */
using System.Collections.Generic;

public interface INeedLocalization
{
    List<string> RequriedLocalizationKeys();
}
