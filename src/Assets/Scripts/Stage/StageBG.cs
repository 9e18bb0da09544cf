/*
 * Builds a layered background for a stage and scrolls its layers behind the camera. Init loads the
 * background prefab for the stage's model id, falling back to map01, and makes ten empty layer
 * transforms under a "root" object. For each layer it finds the prefab child with the same name
 * and places three copies side by side. UpdatePosition then moves each layer from the camera x, so
 * each layer scrolls at its own rate.
 */
using UnityEngine;

public class StageBG : MonoBehaviour
{
    private const float BG_WIDTH = 18f;
    private const int LAYER_NUM = 10;

    private GameObject m_BG;
    private Transform[] m_Layer;

    public void Init(int stageID)
    {
        var stageMast = MasterDBManager.GetStageMast(stageID);
        var bgPrefab = Resources.Load<GameObject>($"Stage/BG/map{stageMast.bgModelID:D2}");
        if (bgPrefab == null)
        {
            // ここには処理が進まない想定だが、無いと思われるので念のため
            bgPrefab = Resources.Load<GameObject>("Stage/BG/map01");
        }

        m_BG = new GameObject("root");
        m_BG.transform.SetParent(transform);

        m_Layer = new Transform[LAYER_NUM];

        for (int i = 0; i < LAYER_NUM; i++)
        {
            var no = i + 1;
            var layerName = $"layer{no:D2}";
            m_Layer[i] = new GameObject(layerName).transform;
            m_Layer[i].transform.SetParent(m_BG.transform, false);

            var org = bgPrefab.transform.Find(layerName);
            if (org == null)
            {
                continue;
            }

            // Copies sit at x = -18, 0 and +18, with y at -2, so one copy covers the area on
            // either side of the snapped position.
            for (var j = -1; j <= 1; j++)
            {
                Util.Instantiate(
                    org.gameObject,
                    new Vector3(j * BG_WIDTH, -2),
                    Quaternion.identity,
                    m_Layer[i].transform);
            }
        }
    }

    public void UpdatePosition(float px)
    {
        for (var i = 0; i < LAYER_NUM; i++)
        {
            // The rate runs from 0 for layer01 to 1 for layer10.
            var rate = i / 9f;
            var pos = m_Layer[i].transform.position;
            // The layer snaps to the 18-wide cell that holds px and is then offset by (px*rate)
            // mod 18. For px=20, layer01 gives 18+0=18 and layer10 gives 18+2=20, so layer10
            // follows the camera exactly.
            pos.x = Mathf.FloorToInt(px / BG_WIDTH) * BG_WIDTH + px * rate % BG_WIDTH;
            m_Layer[i].transform.position = pos;
        }
    }
}
