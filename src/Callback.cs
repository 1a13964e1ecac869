/*
 * A callback that is handed one value.
 */
public delegate void Callback<T>(T value);
