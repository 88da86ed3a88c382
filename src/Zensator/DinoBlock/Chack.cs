/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock {

    public class Chack : MonoBehaviour {


    }
}
