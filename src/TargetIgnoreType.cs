/*
 * How a field object is kept from the target selectors: by none of them (None) or by all but
 * the ones named (Some).
 */
public enum TargetIgnoreType
{
    None,
    Some
}
