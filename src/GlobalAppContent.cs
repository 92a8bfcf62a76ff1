/*
 * AppContent subtype with no members of its own, usable as a distinct component type.
 */
using UnityEngine;

public class GlobalAppContent : AppContent {

}
