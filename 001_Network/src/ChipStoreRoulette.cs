/*
 * Builds and hands out the chip stacks for a roulette table, using one ChipCreatorManager for each
 * kind of stack: bet cells, own bet cells, payouts, the chip tray, and static bank chips.
 * InitStacks sets up the base materials and then each manager in a fixed order. Each manager is
 * taken from a named child object when one exists, or created and parented under this object when
 * it does not. Callers get stacks from the Create methods and return them through the Utilize
 * methods, which re-sort the batched groups. The Roulette found in Awake supplies the tray
 * position, the bank chip places and the session mode.
 */
using System.Collections.Generic;

using UnityEngine;


public class ChipStoreRoulette : ChipStoreBase
{
    /// <summary>
    /// Found in Awake, so Init and InitStacks must run after Awake. The tray and bank setups return
    /// early when this reports IsNULL.
    /// </summary>
    Roulette m_Roulette;
    
    ChipCreatorManager m_CellStacksManager;
    ChipCreatorManager m_OwnCellStacksManager;
    ChipCreatorManager m_PayoutStacksManager;
    ChipCreatorManager m_TrayStackManager;
    

    /// <summary>
    /// Holds the decorative bank chips. It uses its own copy of the stack material, so its render
    /// queue can differ from the other stacks.
    /// </summary>
    ChipCreatorManager m_BankStaticChipsManager;


    /// <summary>
    /// Called on Awake. Is used to resolve internal references.
    /// </summary>
    void Awake()
    {
        m_Roulette = FindObjectOfType<Roulette>();
    }

    /// <summary>
    /// Clears the manager references after the base teardown. m_Roulette is left as it is.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();

        m_CellStacksManager = null;
        m_OwnCellStacksManager = null;
        m_PayoutStacksManager = null;
        m_TrayStackManager = null;

        m_BankStaticChipsManager = null;
    }

    public override void Init(IChipInfoProvider _ChipInfoProvider)
    {
        base.Init(_ChipInfoProvider);
    }

    /// <summary>
    /// Shifts the base character size by 0.04 for each character the maximum length falls short of
    /// 3.5. For example, a base of 1.0 with _MaxLen 5 gives 1.0 + 0.04 * (3.5 - 5) = 0.94, and
    /// _MaxLen 2 gives 1.06, so longer labels get smaller characters.
    /// </summary>
    protected override float GetCharacterSize(int _MaxLen, float _BaseCharacterSize)
    {
        float Calc = _BaseCharacterSize;
        float d = 3.5f;
        float s = 0.04f;

        float coef = s * (d - (float)_MaxLen);

        Calc = Calc + coef;

        return Calc;
    }

    /// <summary>
    /// Initializes the groups. SHould be overriden in routines with different batching algorithm.
    /// </summary>
    protected override void InitStacks()
    {
        // Runs first because the steps below use m_StackMaterial, m_TrayStackMaterial, the meshes
        // and m_ChipMaterial.
        base.InitStacks();

        // In Unity's ordering, 3002 is just after the Transparent queue (3000). The bank copy made
        // later sets its own queue to 0, so it renders before these.
        m_StackMaterial.renderQueue = 3002;
        m_TrayStackMaterial.renderQueue = 3002;

        // The cell, own cell and payout setups all write the same _Direction and _GrowDirection
        // values to the shared m_StackMaterial. The bank setup copies that material after the
        // first two, and the tray setup deforms the mesh before its manager is built.
        InitCellStacks();
        InitOwnCellStacks();
        InitTrayStacks();
        InitBankStaticChipStacks();
        InitPayoutsStacks();
    }

    void InitPayoutsStacks()
    {
        // Every vertical stack manager gets the up axis scaled by ChipAnimatorBase.GetBaseY() as
        // its stack direction.
        Vector3 StackDirection = new Vector3(0.0f, 1.0f, 0.0f) * ChipAnimatorBase.GetBaseY();

        m_StackMaterial.SetVector("_Direction", new Vector3(0.0f, 1.0f, 0.0f));
        m_StackMaterial.SetFloat("_GrowDirection", 0.0f);
        m_StackMaterial.SetFloat("_GrowDirection", 0.0f);

        Transform t = transform.FindChild("PayoutStacks");
        if (t != null)
        {
            m_PayoutStacksManager = t.GetComponent<ChipCreatorManager>();
            // Uses a child that already exists, such as one set up in the scene. Otherwise the
            // null check below creates one with the same settings and name.
            m_PayoutStacksManager.Init(m_StackMaterial, m_StackMesh, StackDirection, Vector3.zero, 0.04f, m_ChipMaterial, null);
        }

        if (m_PayoutStacksManager == null)
        {
            m_PayoutStacksManager = ChipCreatorManager.Instantiate(m_StackMaterial, m_StackMesh, StackDirection, Vector3.zero, 0.04f, m_ChipMaterial, null);
            m_PayoutStacksManager.transform.parent = transform;
            m_PayoutStacksManager.transform.position = transform.position;
            m_PayoutStacksManager.name = "PayoutStacks";
        }

        // The payout manager gets a single group of 5 * 6 = 30.
        m_PayoutStacksManager.InitGroups(new int[] { 5 * 6 });
    }

    void InitCellStacks()
    {
        Vector3 StackDirection = new Vector3(0.0f, 1.0f, 0.0f) * ChipAnimatorBase.GetBaseY();
        
        m_StackMaterial.SetVector("_Direction", new Vector3(0.0f, 1.0f, 0.0f));
        m_StackMaterial.SetFloat("_GrowDirection", 0.0f);


        Transform t = transform.FindChild("CellStacks");
        if (t != null)
        {
            m_CellStacksManager = t.GetComponent<ChipCreatorManager>();
            m_CellStacksManager.Init(m_StackMaterial, m_StackMesh, StackDirection, Vector3.zero, 0.04f, m_ChipMaterial, null);
        }

        if (m_CellStacksManager == null)
        {
            m_CellStacksManager = ChipCreatorManager.Instantiate(m_StackMaterial, m_StackMesh, StackDirection, Vector3.zero, 0.04f, m_ChipMaterial, null);
            m_CellStacksManager.transform.parent = transform;
            m_CellStacksManager.transform.position = transform.position;
            m_CellStacksManager.name = "CellStacks";
        }

        // Cell stacks get two groups, of 64 and 128.
        m_CellStacksManager.InitGroups(new int[] { 32 * 2, 64 * 2 });   // Place bets stacks
    }

    void InitOwnCellStacks()
    {
        Vector3 StackDirection = new Vector3(0.0f, 1.0f, 0.0f) * ChipAnimatorBase.GetBaseY();
        
        m_StackMaterial.SetVector("_Direction", new Vector3(0.0f, 1.0f, 0.0f));
        m_StackMaterial.SetFloat("_GrowDirection", 0.0f);


        Transform t = transform.FindChild("OwnCellStacks");
        if (t != null)
        {
            m_OwnCellStacksManager = t.GetComponent<ChipCreatorManager>();
            m_OwnCellStacksManager.Init(m_StackMaterial, m_StackMesh, StackDirection, Vector3.zero, 0.04f, m_ChipMaterial, null);
        }

        if (m_OwnCellStacksManager == null)
        {
            m_OwnCellStacksManager = ChipCreatorManager.Instantiate(m_StackMaterial, m_StackMesh, StackDirection, Vector3.zero, 0.04f, m_ChipMaterial, null);
            m_OwnCellStacksManager.transform.parent = transform;
            m_OwnCellStacksManager.transform.position = transform.position;
            m_OwnCellStacksManager.name = "OwnCellStacks";
        }

        // The own cell stacks use the same two group sizes as the cell stacks.
        m_OwnCellStacksManager.InitGroups(new int[] { 32 * 2, 64 * 2 });
    }

    void InitBankStaticChipStacks()
    {
        if (m_Roulette.IsNULL())
            return;
        
        Vector3 StackDirection = new Vector3(0.0f, 1.0f, 0.0f) * ChipAnimatorBase.GetBaseY();

        // Bank stacks
        Material BankStackMaterial = new Material(m_StackMaterial);
        BankStackMaterial.shader = m_StackMaterial.shader;
        BankStackMaterial.renderQueue = 0;

        BankStackMaterial.SetVector("_Direction", new Vector3(0.0f, 1.0f, 0.0f));
        BankStackMaterial.SetFloat("_GrowDirection", 0.0f);
        
        Transform t = transform.FindChild("StaticStacks");
        if (t != null)
        {
            m_BankStaticChipsManager = t.GetComponent<ChipCreatorManager>();
            m_BankStaticChipsManager.Init(BankStackMaterial, m_StackMesh, StackDirection, Vector3.zero, 0.04f, m_ChipMaterial, null);
        }

        if (m_BankStaticChipsManager == null)
        {
            m_BankStaticChipsManager = ChipCreatorManager.Instantiate(BankStackMaterial, m_StackMesh, StackDirection, Vector3.zero, 0.04f, m_ChipMaterial, null);
            m_BankStaticChipsManager.transform.parent = transform;
            m_BankStaticChipsManager.transform.position = transform.position;
            m_BankStaticChipsManager.name = "StaticStacks";
        }

        // The bank manager gets a single group of 20.
        m_BankStaticChipsManager.InitGroups(new int[] { 20 });

        // Init static stacks
        int colorId = 0;

        // Puts a stack of 13 chips on each static chip place, with every chip in a stack using the
        // same colorId. colorId goes up by one for each place.
        foreach (Transform t2 in m_Roulette.TableConfig.StaticChipsPlaces)
        {
            ChipCreatorManager.ChipStack NewStack = m_BankStaticChipsManager.GetStack(t2.position);

            var chipIdsArray = new List<int>();

            for (int j = 0; j < 13; j++)
                chipIdsArray.Add(colorId);

            NewStack.SetHeight(13, chipIdsArray.ToArray());
            NewStack.SetPos(t2.position);

            colorId++;

            // In a single session, colorId wraps at 5, so seven places get ids 0,1,2,3,4,0,1.
            // Otherwise it keeps rising with each place.
            if (m_Roulette.Session.IsSingle)
                colorId %= 5;
        }
    }

    void InitTrayStacks()
    {
        if (m_Roulette.IsNULL())
            return;

        // Deform mesh
        m_TrayStackMesh = new Mesh();
        
        Vector3[] vertices = m_TrayStackPrefab.vertices;
        Vector3[] normals = m_TrayStackPrefab.normals;
        Vector2[] uv = m_TrayStackPrefab.uv;
        int[] triangles = m_TrayStackPrefab.triangles;

        m_TrayStackMesh.Clear();

        Vector3 m_SpriteOrientationOffset = new Vector3(-90.0f, 0.0f, 0.0f);

        for (int i = 0; i < vertices.Length; i++ )
        {
            // Vertices and normals are turned by the same rotation, so lighting matches the new
            // orientation.
            vertices[i] = Quaternion.Euler(m_SpriteOrientationOffset) * vertices[i];
            normals[i] = Quaternion.Euler(m_SpriteOrientationOffset) * normals[i];
        }
        
        m_TrayStackMesh.vertices = vertices;
        m_TrayStackMesh.normals = normals;
        m_TrayStackMesh.uv = uv;
        m_TrayStackMesh.triangles = triangles;

        // Tray stacks grow along the X axis, unlike the other stacks, which grow along Y.
        m_TrayStackMaterial.SetVector("_Direction", new Vector3(1.0f, 0.0f, 0.0f));
        m_TrayStackMaterial.SetFloat("_GrowDirection", 0.0f);

        Transform t = transform.FindChild("TrayStacks");
        if (t != null)
        {
            m_TrayStackManager = t.GetComponent<ChipCreatorManager>();
            // Unlike the other managers, this one gets the position of the active own chip tray, a
            // vector of (0,0,-90) and a spacing of 0.03 instead of 0.04.
            m_TrayStackManager.Init(m_TrayStackMaterial, m_TrayStackMesh, m_Roulette.TableConfig.ActiveConfig.OwnChipTray.transform.position, new Vector3(0.0f, 0.0f, -90.0f), 0.03f, m_ChipMaterial, null);
        }

        if (m_TrayStackManager == null)
        {
            m_TrayStackManager = ChipCreatorManager.Instantiate(m_TrayStackMaterial, m_TrayStackMesh, m_Roulette.TableConfig.ActiveConfig.OwnChipTray.transform.position, new Vector3(0.0f, 0.0f, -90.0f), 0.03f, m_ChipMaterial, null);
            m_TrayStackManager.transform.parent = transform;
            m_TrayStackManager.transform.position = transform.position;
            m_TrayStackManager.name = "TrayStacks";
        }

        // The tray manager gets a single group of 5 * 4 = 20.
        m_TrayStackManager.InitGroups(new int[] { 5 * 4 });
    }
    
    /// <summary>
    /// Gives a stack back to the cell manager, then re-sorts the batched groups.
    /// </summary>
    public void UtilizeCellStack(ChipCreatorManager.ChipStack _ChipStack)
    {
        m_CellStacksManager.UtilizeStack(_ChipStack);
        UpdateMeshBatching();
    }

    public void UtilizeOwnCellStack(ChipCreatorManager.ChipStack _ChipStack)
    {
        m_OwnCellStacksManager.UtilizeStack(_ChipStack);
        UpdateMeshBatching();
    }

    public void UtilizePayoutStack(ChipCreatorManager.ChipStack _ChipStack)
    {
        m_PayoutStacksManager.UtilizeStack(_ChipStack);
        UpdateMeshBatching();
    }

    public void UtilizeTrayStack(ChipCreatorManager.ChipStack _ChipStack)
    {
        m_TrayStackManager.UtilizeStack(_ChipStack);
        UpdateMeshBatching();
    }

    /// <summary>
    /// Re-sorts only the cell, own cell and payout managers. Tray and bank groups are not sorted
    /// here, even when a tray stack is returned.
    /// </summary>
    public void UpdateMeshBatching()
    {
        m_CellStacksManager.SortGroups(true);
        m_OwnCellStacksManager.SortGroups(true);
        m_PayoutStacksManager.SortGroups(true);
    }

    /// <summary>
    /// Needs the tray manager, which InitTrayStacks leaves null when m_Roulette reports IsNULL.
    /// </summary>
    public ChipCreatorManager.ChipStack CreateTrayStack(Vector3 _Pos)
    {
        return m_TrayStackManager.GetStack(_Pos);
    }

    public ChipCreatorManager.ChipStack CreatePayoutStack(Vector3 _Pos)
    {
        return m_PayoutStacksManager.GetStack(_Pos);
    }

    /// <summary>
    /// Takes a stack for a bet cell from the cell manager. Give it back through UtilizeCellStack,
    /// not through another Utilize method.
    /// </summary>
    public ChipCreatorManager.ChipStack CreateStack(Vector3 _Pos)
    {
        return m_CellStacksManager.GetStack(_Pos);
    }

    public ChipCreatorManager.ChipStack CreateOwnStack(Vector3 _Pos)
    {
        return m_OwnCellStacksManager.GetStack(_Pos);
    }
    
}
