/*
 * Empty component with no fields or behaviour; it stores no settings.
 */
using UnityEngine;

public class BAG_GameSettings : MonoBehaviour
{
}
