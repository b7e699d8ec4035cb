// The data of an HTTP request that carries none.
public struct EmptyHTTPData
{
}
