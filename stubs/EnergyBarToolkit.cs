// Stands in for the Energy Bar Toolkit asset. A plain stand-in written for this project from its callers.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public int valueCurrent;
    public int valueMax;
}

namespace EnergyBarToolkit
{
    public class RepeatedRendererUGUI : MonoBehaviour
    {
        public int repeatCount;
    }
}
