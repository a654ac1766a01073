/// <summary>
/// Empty generic class with two type parameters and no members.
/// </summary>
class Map<T1, T2> {
}
