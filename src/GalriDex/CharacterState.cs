/*
 * Lists the movement and pose states a character can be in.
 */
using UnityEngine;

namespace GalriDex {
    public enum CharacterState
    {
        Idle,
        Moving,
        Jump,
        Fall,
        Slide,
        Roll,
        Crouch
    }
}
