/// <summary>
/// A callback that takes one value and returns nothing; its type parameter has no constraint.
/// </summary>
public delegate void CacheReturn<ICacheableElement>(ICacheableElement pReturn);
