namespace PRIRORA.GenericFunctionLib
{
}
