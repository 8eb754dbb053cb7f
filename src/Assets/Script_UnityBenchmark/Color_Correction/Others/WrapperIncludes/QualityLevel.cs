/*
 * Two quality settings, Mobile and Standard, in the AmplifyColor namespace.
 */
namespace AmplifyColor {
public enum Quality
{
    Mobile,
    Standard
}
}
