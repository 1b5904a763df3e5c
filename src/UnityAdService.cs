/*
 * An empty component with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdService : MonoBehaviour
{
}
