/*
 * Gives the DUnit object a circular trigger whose radius comes from its UnitParameters, reports
 * Enemy-tagged objects that enter it, and can draw the circle with a LineRenderer. Show and hide
 * requests arrive as static events carrying a unit, so each instance acts only when that unit is
 * its own DUnit. The collider is switched off on disable and stays off until Initialize is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class RangeForExplosives : MonoBehaviour {

    public delegate void ObjectEnteredExplosiveRange(GameObject obj, GameObject dunit);

    public static event ObjectEnteredExplosiveRange objectEnteredExplosiveRange;

    public GameObject DUnit;
    public LineRenderer rangeCircle;

    CircleCollider2D range;
    float radius;
    Tags.GameTags filterTag;
    UnitParameters unitParameters;
    int segments = 30;

    void Awake() {
        unitParameters = DUnit.GetComponent<UnitParameters>();
        range = GetComponent<CircleCollider2D>();
        radius = range.radius;
    }

    void OnEnable() {
        HideRange();
        // The radius is re-read from UnitParameters each time the object is enabled.
        UpdateParams();
        GUIPodScript.showRange += HandleshowRange;
        GUIPodScript.hideRange += HandlehideRange;
    }

    void OnDisable() {
        range.enabled = false;
        GUIPodScript.showRange -= HandleshowRange;
        GUIPodScript.hideRange -= HandlehideRange;
    }

    void HandlehideRange(GameObject obj) {
        if(obj == DUnit) {
            HideRange();
        }
    }

    void HandleshowRange(GameObject obj) {
        if(obj == DUnit) {
            ShowRange();
        }
    }

    void Start() { 
        filterTag = Tags.GameTags.Enemy;
    }

    void UpdateParams() {
        range.radius = unitParameters.RadiusRange;
        radius = unitParameters.RadiusRange;
    }

    void ShowRange() {
        rangeCircle.SetVertexCount(0);
        rangeCircle.SetVertexCount(segments + 1);
        rangeCircle.useWorldSpace = false;
        CreatePoints();
        rangeCircle.enabled = true;
    }

    void HideRange() {
        rangeCircle.enabled = false;
    }

    /// <summary>
    /// Points start at 20 degrees and step 360/30 = 12 degrees. The 31st point lands at 380
    /// degrees, the same spot as the first, which closes the ring. Sin gives x and cos gives y, in
    /// local space.
    /// </summary>
    void CreatePoints() {
        float x = 0.0f;
        float y;
        float z = 0.0f;

        float angle = 20f;

        for(int i = 0 ; i < (segments + 1) ; i++) {
            x = Mathf.Sin(Mathf.Deg2Rad*angle)*radius;
            y = Mathf.Cos(Mathf.Deg2Rad*angle)*radius;
            rangeCircle.SetPosition(i, new Vector3(x, y, z));
            angle += (360f / segments);
        }
    }

    public void Initialize() {
        range.enabled = true;
    }

    void OnTriggerEnter2D(Collider2D other) {
        // Matches by tag string, while GetAllEnemiesInRange selects by the enemy layer mask.
        if(other.gameObject.tag.Equals(Tags.TagValues[(int)filterTag]) && objectEnteredExplosiveRange != null) {
            objectEnteredExplosiveRange(other.gameObject, DUnit);
        }
    }

    public List<GameObject> GetAllEnemiesInRange() {
        // Returns a new list, which is empty when nothing overlaps.
        Collider2D[] allObjsInRange = Physics2D.OverlapCircleAll(range.bounds.center, radius, (int)Singleton<GameManager>.Instance.constants.enemyMask);
        List<GameObject> enemiesInRange = new List<GameObject>();
        for( int i = 0 ; i < allObjsInRange.Length ; i++ ) {
            enemiesInRange.Add(allObjsInRange[i].gameObject);
        }
        return enemiesInRange;
    }
}
