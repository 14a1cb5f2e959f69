using UnityEngine;

/// <summary>
/// Маркер предмета-крышки. Вешается на саму крышку.
/// </summary>
public class CoffeeLidMarker : MonoBehaviour
{
}
