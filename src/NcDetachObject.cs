/*
 * Create adds this component to parentObj and stores linkObject in it. Runtime effect speed
 * changes are then passed to AdjustSpeedRuntime with the linked object.
 */
using UnityEngine;

/*	파티클을 출력하는 게임오브젝트에 붙여서 같이 처리시킴
 */
public class NcDetachObject : NcEffectBehaviour
{
    public GameObject m_LinkGameObject;

    public static void Create(GameObject parentObj, GameObject linkObject)
    {
        NcDetachObject detachObject = parentObj.AddComponent<NcDetachObject>();
        detachObject.m_LinkGameObject = linkObject;
    }

    public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
    {
        if(bRuntime)
            AdjustSpeedRuntime(m_LinkGameObject, fSpeedRate);
    }
}
