/*
 * Gives Unity components shortcuts to the global root, the current house, the root's active camera
 * controller and that controller's camera. Each shortcut reads the static instances again on every
 * access. DbBase holds a static file version number.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
    public static class DbBase
    {
        public static float FileVersion = 0.1f;

    }

    public class DbBaseObject : MonoBehaviour
    {
        public DbRoot Root
        {
            get { return DbRoot.Instance; }
        }

        public DbHouse CurrentHouse
        {
            get { return DbHouse.Current; }
        }

        public DbCameraController ActiveCameraController
        {
            get { return Root.ActiveCameraController; }
        }

        /// <summary>
        /// Camera controllers override this so it returns their own Camera component rather than
        /// the root's camera.
        /// </summary>
        public virtual Camera UnityCamera
        {
            get { return Root.UnityCamera; }
        }
    }
}
