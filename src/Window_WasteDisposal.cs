/*
 * Drives one UI window per waste-disposal building. A static dictionary keyed by building holds
 * the open windows. Show either refreshes a building's existing window or instantiates the prefab
 * and runs MyAwake. MyAwake wires the drag and close buttons, subscribes to game events and
 * creates a paused icon-pulse updater, then builds the contents through Show_Instance.
 * Show_Instance throws away and rebuilds every section (inputs, outputs, worker routes,
 * blueprints, speed, upgrade and sleep buttons) on each call. Event_Callback decides when to
 * rebuild, and Hide_Instance undoes what MyAwake registered. Init_Static must run before Show or
 * GetWindow, because the dictionary starts out null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using static MyUtils;
using myNameSpace;

public class Window_WasteDisposal : MonoBehaviour 
{
	#region Instance
	/// <summary>
	/// Holds at most one window per building: Show adds the entry and Hide_Instance removes it. It
	/// stays null until Init_Static assigns it.
	/// </summary>
	public static Dictionary<Building_WasteDisposal,Window_WasteDisposal> instanceDic;
    public Building_WasteDisposal building;
    private DelVoid refreshProgress;
    /// <summary>
    /// Multicast delegate that Show_Instance builds with one handler per recipe input and output
    /// row, each writing "count/max" into that row's Count text. It is set to null before each
    /// rebuild, so handlers for destroyed rows are dropped.
    /// </summary>
    private DelVoid updateStorage;
    /// <summary>
    /// Set when this building's storage changes and cleared after updateStorage runs on the next
    /// Time_Tick. Many storage changes within one tick therefore cause only one redraw.
    /// </summary>
    private bool refreshStorage;
    private Transform speedContainer;
    /// <summary>
    /// Per-frame function that pulses the sleep icon's alpha. MyAwake creates it paused,
    /// Show_Instance resumes it only while the building sleeps, and Hide_Instance destroys it.
    /// </summary>
    private FunctionUpdater sleepFuncUpdater;
	public static Transform pfWindow_WasteDisposal {get{return GameHandler.instance.pfWindow_WasteDisposal;}}
	
	public static void Init_Static()
	{
		instanceDic = new Dictionary<Building_WasteDisposal,Window_WasteDisposal>();
	}
	
	
	
	/// <summary>
	/// The updater is created before Show_Instance runs, because Show_Instance calls PauseFunc or
	/// ResumeFunc on it.
	/// </summary>
	public void MyAwake(Building_WasteDisposal building)
	{
		
		// Passing false keeps the prefab's local layout relative to the canvas instead of
		// preserving its world position.
		transform.SetParent(UICanvas.uiCanvas.transform,false);
		UICanvas.Center(transform);
		transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().MouseDownOnceFunc = delegate()
        {
            Window_Handler.SendToTop(transform);
        };

        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = delegate()
        {
            transform.Find("CloseBtn").GetComponent<Button_UI>().Manual_OnPointerExit();
            Hide_Instance();
        };
		
		transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().myCanvas = UICanvas.uiCanvas;
        speedContainer = transform.Find("Speed");

        // Hide_Instance removes the listener with the same callback and key, so both must stay in
        // step.
        Event_Speaker.Add_Listener(Event_Callback,"Window_WasteDisposal");

        Color sleepColor = new Color(1f,1f,1f,1f);
        float sleepAlpha = 1f;
        float sleepAlphaChanger = 2f;
        Image sleepIcon = transform.Find("SleepBtn").Find("SleepIcon").Find("IconBack").GetComponent<Image>();
        // The closure captures sleepAlpha and sleepAlphaChanger, so their values persist between
        // frames.
        sleepFuncUpdater = FunctionUpdater.NewFunc(delegate()
        {
            sleepAlpha += sleepAlphaChanger*Time.deltaTime;
            // When alpha leaves the 0..1 range the direction flips and one frame's step is undone.
            // Starting at 1 with a rate of 2, the first frame overshoots and is pulled back, so
            // alpha then falls to 0 in about half a second and rises again, giving roughly a
            // one-second cycle.
            if(sleepAlpha <= 0f || sleepAlpha >= 1f)
            {
                sleepAlphaChanger *= -1f;
                sleepAlpha += sleepAlphaChanger * Time.deltaTime;
            }
            sleepColor.a = sleepAlpha;
            sleepIcon.color = sleepColor;
            return false;
        },"Crafter_SleepIcon");
        sleepFuncUpdater.PauseFunc();
		
		Show_Instance(building);
	}

	public void Event_Callback(Event_Trigger trigger, object obj)
    {
        switch(trigger)
        {
            // Any change to blueprints, routes or the building's construction or upgrade triggers
            // a full rebuild of the window, whichever building it concerns.
            case Event_Trigger.Blueprint_Assigned:
            case Event_Trigger.Blueprint_Created:
            case Event_Trigger.Blueprint_Deleted:
            case Event_Trigger.Building_Upgraded:
			case Event_Trigger.Building_Constructed:
            case Event_Trigger.WorkerRoute_Added:
            case Event_Trigger.WorkerRoute_ChangedWorkers:
            case Event_Trigger.WorkerRoute_Removed:
            case Event_Trigger.WorkerRoute_Upgraded:
            case Event_Trigger.WorkerRoute_ChangedGoods:
                Refresh();
                break;
            case Event_Trigger.Storage_Changed: //Only refresh storage in Time_Tick. Could cause issues with lag
                // Reference comparison with this window's building, so storage changes in other
                // buildings are ignored.
                if((Building)obj == building){refreshStorage = true;}
                break;
            case Event_Trigger.Time_Tick:
                if(refreshStorage)
                {
                    if(updateStorage != null){updateStorage();}
                    refreshStorage = false;
                }
                // The progress callback runs every tick whenever one has been assigned.
                if(refreshProgress != null){refreshProgress();}
                break;
            case Event_Trigger.Building_Demolished:
                // Closes this window only when its own building is demolished.
                if(obj == building){Hide_Instance();}
                break;
            case Event_Trigger.Time_Tick_10:
                // Crafting speed is redrawn every Time_Tick_10 instead of every tick.
                UpdateSpeed();
                break;
        }
        
    }
    #endregion
	
	
	#region Show Building
    /// <summary>
    /// Full rebuild, used both when the window opens and on every Refresh. Each section first
    /// destroys its old children and then instantiates fresh prefab rows. Every button's ClickFunc
    /// is reassigned on each call.
    /// </summary>
    private void Show_Instance(Building_WasteDisposal building)
    {
        this.building = building;

        //Building title
        transform.Find("Title").GetComponent<Text>().text = ""+building.Name;

        //Display inputs
        Transform itemContainer = transform.Find("InputContainer");
        // Unity defers Destroy to the end of the frame, so iterating a container while destroying
        // its children is allowed. The old rows coexist with the new ones until then.
        foreach(Transform child in itemContainer)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }   
        
        updateStorage = null;
        Crafting.Recipe recipe = building.GetRecipe();
        if(recipe != null)
        {
            for(int i=0; i<recipe.input.Count;i++)
            {
                Crafting.Recipe.Item recipeInput = recipe.input[i];
                Transform goodsItemTransform = Instantiate(GameHandler.instance.pfWindow_WasteDisposal_GoodsItem);
                goodsItemTransform.SetParent(itemContainer,false);
                // Rows stack downward 40 units apart: the third input (i = 2) sits at y = -80.
                goodsItemTransform.localPosition = new Vector3(0f, 0f-40f*i, 0f);

                Tooltip_UI.AddTip(goodsItemTransform.Find("Sprite").gameObject.AddComponent<Button_UI>(),recipeInput.goods.type.NameReadable);
                goodsItemTransform.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(recipeInput.goods.type);
                Text goodsCount = goodsItemTransform.Find("Count").GetComponent<Text>();
                // These locals are fresh on each iteration, so every closure added below updates
                // its own row and goods type.
                GoodsType goodsType = recipeInput.goods.type;
                updateStorage += delegate()
                {
                    goodsCount.text = building.GetStorageCount(goodsType)+"/"+building.GetStorageMax(goodsType);
                };
            }
        }


        //Display outputs
        itemContainer = transform.Find("OutputContainer");
        foreach(Transform child in itemContainer)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }   
        if(recipe != null)
        {
            for(int i=0; i<recipe.output.Count;i++)
            {
                Crafting.Recipe.Item recipeOutput = recipe.output[i];
                Transform goodsItemTransform = Instantiate(GameHandler.instance.pfWindow_WasteDisposal_GoodsItem);
                goodsItemTransform.SetParent(itemContainer,false);
                goodsItemTransform.localPosition = new Vector3(0f, 0f-40f*i, 0f);

                Tooltip_UI.AddTip(goodsItemTransform.Find("Sprite").gameObject.AddComponent<Button_UI>(),recipeOutput.goods.type.NameReadable);
                goodsItemTransform.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(recipeOutput.goods.type);
                Text goodsCount = goodsItemTransform.Find("Count").GetComponent<Text>();
                GoodsType goodsType = recipeOutput.goods.type;
                updateStorage += delegate()
                {
                    goodsCount.text = building.GetStorageCount(goodsType)+"/"+building.GetStorageMax(goodsType);
                };
            }
        }
        
        // Fills the counts immediately instead of waiting for the next storage event and tick.
        if(updateStorage != null){updateStorage();}

        //Worker Routes
        itemContainer = transform.Find("RouteContainer").Find("Container");
        foreach(Transform child in itemContainer)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }   
        List<WorkerRoute> workerRouteList = WorkerRoute.GetWorkerRoutesContainingSortInputOutput(building);
        for(int i=0; i<workerRouteList.Count; i++)
        {
            WorkerRoute workerRoute = workerRouteList[i];
            Transform routeItem = Instantiate(GameHandler.instance.pfWindow_WasteDisposal_RouteItem);
            routeItem.SetParent(itemContainer,false);
            routeItem.localPosition = new Vector3(0f,0f-20f*i,0f);

            // For an outgoing route (from is this building) the arrow is rotated 90 degrees and
            // orange. An incoming route gets -90 degrees and blue. The label names the building at
            // the other end.
            routeItem.Find("Arrow").localEulerAngles = new Vector3(0,0,workerRoute.from == building ? 90 : -90);
            routeItem.Find("Arrow").GetComponent<Image>().color = workerRoute.from == building ? new Color(211f/255f,141f/255f,33f/255f) : new Color(47f/255f,101f/255f,1f);

            routeItem.Find("Building").GetComponent<Text>().text = workerRoute.from == building ? workerRoute.to.Name : workerRoute.from.Name;

            // Resets the five slots named Goods1 to Goods5 to an empty grey, then fills one slot
            // per goods in the route at full colour.
            for(int j=0;j<5;j++)
            {
                routeItem.Find("Goods"+(j+1)).GetComponent<Image>().sprite = null;
                routeItem.Find("Goods"+(j+1)).GetComponent<Image>().color = new Color(0.4f,0.4f,0.4f,1f);
            }
            for(int j=0;j<workerRoute.goodsList.Count;j++)
            {
                routeItem.Find("Goods"+(j+1)).GetComponent<Image>().sprite = workerRoute.goodsList[j].GetSprite();
                routeItem.Find("Goods"+(j+1)).GetComponent<Image>().color = new Color(1f,1f,1f,1f);
            }

            routeItem.Find("Workers").GetComponent<Text>().text = ""+workerRoute.GetWorkerCount();
            routeItem.Find("WorkerIcon").GetComponent<Image>().sprite = workerRoute.GetWorkerIcon();
            // When only one worker remains, the remove button shows the close sprite, matching the
            // "Delete route" tooltip set below.
            if(workerRoute.GetWorkerCount() == 1){routeItem.Find("DelWorkerBtn").GetComponent<Image>().sprite = SpriteHolder.i.closeBtn;}

            routeItem.Find("AddWorkerBtn").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                workerRoute.AddWorker();
            };
            routeItem.Find("DelWorkerBtn").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                // After removal the sprite is updated in place when one worker is left. When none
                // are left, the open tooltip is hidden.
                workerRoute.DelWorker(true);
                if(workerRoute.GetWorkerCount() == 1){routeItem.Find("DelWorkerBtn").GetComponent<Image>().sprite = SpriteHolder.i.closeBtn;}
                if(workerRoute.GetWorkerCount() <= 0)
                {
                    Tooltip_UI.HideTip();
                }
            };

            // Visibility ignores costs: the cost tooltip shows the price and TryUpgrade decides on
            // click.
            routeItem.Find("UpgradeBtn").gameObject.SetActive(workerRoute.CanUpgradeIgnoreCosts());
            routeItem.Find("UpgradeBtn").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                if(workerRoute.TryUpgrade()){Tooltip_Cost.HideTip();}
            };

            Tooltip_Cost.AddTip(routeItem.Find("UpgradeBtn"),workerRoute.GetUpgradeCost(),new Vector3(0f,0f),false,"Upgrade Route");
            Tooltip_Cost.AddTip(routeItem.Find("AddWorkerBtn"),(Structs.Cost)workerRoute.GetSingleWorkerCost(),new Vector3(0f,0f),false,"Add Worker");
            Tooltip_UI.AddTip(routeItem.Find("DelWorkerBtn"),workerRoute.GetWorkerCount() > 1 ? "Remove Worker" : "Delete route");
            
            
            routeItem.Find("EditGoodsBtn").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                Window_NewRoute.Show(workerRoute);
            };

            routeItem.Find("CenterBuilding").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                GameHandler.MoveCamera((workerRoute.from == building ? workerRoute.to : workerRoute.from).GetCenterWorldPosition(),40f);
            };
        }
        // The container height is 20 units per route, so 6 routes give 120. The scrollbar appears
        // only when there are more than 4 routes.
        itemContainer.GetComponent<RectTransform>().sizeDelta = new Vector3(295f,0f+20f*workerRouteList.Count);
        transform.Find("Scrollbar").gameObject.SetActive(workerRouteList.Count > 4);


        


        //Blueprints
        itemContainer = transform.Find("Blueprints").Find("Container");
        foreach(Transform child in itemContainer)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        if(recipe != null)
        {
            // The tier is shown one-based: tier 0 displays as "Tier 1".
            transform.Find("GoodsType").GetComponent<Text>().text = recipe.NameReadable+", Tier "+(building.tier+1);
            transform.Find("Blueprints").Find("NewBlueprintBtn").gameObject.SetActive(true);

            transform.Find("Blueprints").Find("NewBlueprintBtn").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                Window_BlueprintMaker.Show(recipe);
            };
            List<Crafting.Blueprint> blueprintList = Crafting.GetAllBlueprints(recipe);

            // If the recipe has a default blueprint, a clone is saved to file. Otherwise the
            // button hides itself.
            transform.Find("Blueprints").Find("DefaultBlueprintBtn").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                if(Crafting.HasDefaultBlueprint(recipe))
                {
                    Crafting.Blueprint defaultBlueprint = Crafting.GetDefaultBlueprint_Clone(recipe);
                    defaultBlueprint.Save_File();
                }
                else
                {
                    transform.Find("Blueprints").Find("DefaultBlueprintBtn").gameObject.SetActive(false);
                }
            };
            // With the assistant enabled, the default button can also be hidden for this recipe up
            // front.
            if(Assistant.IsEnabled() && !Assistant.CanShowDefaultBlueprintButton(recipe))
            {
                transform.Find("Blueprints").Find("DefaultBlueprintBtn").gameObject.SetActive(false);
            }
            

            for (int i=0; i<blueprintList.Count; i++)
            {
                Transform blueprintItem = Instantiate(GameHandler.instance.pfWindow_WasteDisposal_BlueprintItem);
                blueprintItem.SetParent(itemContainer,false);
                // Blueprint rows are spaced 18 units apart downward.
                blueprintItem.localPosition = new Vector3(0f, 0f-18*i);
                
                Crafting.Blueprint blueprint = blueprintList[i];
                blueprintItem.Find("Button").GetComponent<Button_UI>().ClickFunc = delegate() //Assign Blueprint
                {
                    building.SetBlueprint(blueprint);
                }; 

                blueprintItem.Find("Speed").GetComponent<Text>().text = Crafting.GetBlueprintSpeedNumber_Rounded(blueprint).ToString();
                // The selected marker appears only on the blueprint currently assigned to this
                // building.
                blueprintItem.Find("Selected").gameObject.SetActive(blueprint == building.GetBlueprint());
                blueprintItem.Find("Text").GetComponent<Text>().text = blueprint.Name;
                blueprintItem.Find("EditBtn").GetComponent<Button_UI>().ClickFunc = delegate() //Edit blueprint
                {
                    Window_BlueprintMaker.Edit(blueprint);
                };

                blueprintItem.Find("DeleteBtn").GetComponent<Button_UI>().ClickFunc = delegate() //Delete blueprint
                {
                    // After confirmation, every waste-disposal building is checked. If any one
                    // uses the blueprint, a warning is shown and deletion is skipped.
                    Question_Dialog.Show("Delete Blueprint?", delegate()
                    {
                        foreach (Building_WasteDisposal waste in Building_WasteDisposal.instanceList)
                        {
                            if(waste.GetBlueprint()==blueprint)
                            {
                                Tooltip_UI_Warning.ShowWarning("Blueprint is in use by a Building, cannot delete!",1.5f);
                                return;
                            }
                        }
                        Crafting.DeleteBlueprint(blueprint);
                    });
                };
            }
        }
        else
        {
            // Without a recipe the goods label becomes "-", the new-blueprint button is hidden and
            // the blueprint list stays empty.
            transform.Find("GoodsType").GetComponent<Text>().text = "-";
            transform.Find("Blueprints").Find("NewBlueprintBtn").gameObject.SetActive(false);
        }

        // Draws the speed items immediately, rather than waiting for the next Time_Tick_10.
        UpdateSpeed();

        Tooltip_UI.AddTip(transform.Find("SpeedBtn"),"Outputs per Day");

        

        //Add Building upgrade button
        transform.Find("UpgradeBtn").gameObject.SetActive(building.CanUpgradeIgnoreCosts());
        transform.Find("UpgradeBtn").GetComponent<Button_UI>().ClickFunc = delegate()
        {
            if(building.TryUpgrade()){Tooltip_Cost.HideTip();}
        };
        Tooltip_Cost.AddTip(transform.Find("UpgradeBtn"),building.GetUpgradeCost());

        // Sleeping shows a RESUME button, with the worker cost as tooltip, and runs the icon
        // pulse. Otherwise a SLEEP button is shown and the pulse is paused.
        if(building.IsSleeping())
        {
            transform.Find("SleepBtn").Find("Text").GetComponent<Text>().text = "RESUME";
            transform.Find("SleepBtn").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                building.TryWake();
                // The tooltip is hidden only if waking succeeded. Refresh then rebuilds the window
                // so the button switches mode.
                if(!building.IsSleeping()){Tooltip_Cost.HideTip();}
                Refresh();
            };
            transform.Find("SleepBtn").Find("SleepIcon").gameObject.SetActive(true);
            sleepFuncUpdater.ResumeFunc();
            Tooltip_Cost.AddTip(transform.Find("SleepBtn"), new Structs.Cost(0,building.GetWorkerCost(),new Goods[0]));
        }
        else
        {
            transform.Find("SleepBtn").Find("Text").GetComponent<Text>().text = "SLEEP";
            transform.Find("SleepBtn").GetComponent<Button_UI>().ClickFunc = delegate()
            {
                building.Sleep();
                Tooltip_UI.HideTip();
                Refresh();
            };
            transform.Find("SleepBtn").Find("SleepIcon").gameObject.SetActive(false);
            sleepFuncUpdater.PauseFunc();
            Tooltip_UI.AddTip(transform.Find("SleepBtn"),"Frees up Workers and lowers expenses");
        }
        // The pointer is refreshed because the controls under the mouse may have been replaced.
        UICanvas.RefreshMousePointer();
    }


    public void SendToTop()
    {
        Window_Handler.SendToTop(transform);
    }

    /// <summary>
    /// Rebuilds the speed display: one item per goods type, laid out leftward 40 units apart (i = 1
    /// at x = -40). A null speed leaves the display empty.
    /// </summary>
    private void UpdateSpeed()
    {
        foreach(Transform child in speedContainer)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        Crafting.BlueprintSpeed blueprintSpeed = building.GetCraftingSpeed();

        if(blueprintSpeed != null)
        {
            for(int i=0;i<blueprintSpeed.goodsType.Length;i++)
            {
                RectTransform speedItem = (RectTransform)Instantiate(GameHandler.instance.pfWindow_Crafter_SpeedItem);
                speedItem.SetParent(speedContainer,false);
                speedItem.anchoredPosition = new Vector2(0f-40f*i,0f);

                speedItem.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(blueprintSpeed.goodsType[i]);
                speedItem.Find("Count").GetComponent<Text>().text = ""+blueprintSpeed.speed[i];
            }
        }
    }
    
    
    /// <summary>
    /// Reuses and refreshes an open window, or creates one. Either way the window is brought to the
    /// top. The dictionary entry is set before MyAwake, so events raised during setup already find
    /// it.
    /// </summary>
    public static void Show(Building_WasteDisposal building)
    {
        Window_WasteDisposal window;
        if(instanceDic.TryGetValue(building,out window))
        {
            window.Refresh();
        }
        else
        {
            window = Instantiate(pfWindow_WasteDisposal).gameObject.GetComponent<Window_WasteDisposal>();
            instanceDic[building] = window;
            window.MyAwake(building);
        }
        window.SendToTop();
    }

    /// <summary>
    /// Returns null when no window is open for the building.
    /// </summary>
    public static Window_WasteDisposal GetWindow(Building_WasteDisposal building)
    {
        Window_WasteDisposal window;
        if(instanceDic.TryGetValue(building,out window))
        {
            return window;
        }
        return null;
    }
    

    /// <summary>
    /// Removing the entry first means a later Show creates a new window. Unsubscribing stops events
    /// from reaching the destroyed object.
    /// </summary>
    private void Hide_Instance()
    {
        instanceDic.Remove(building);
        Event_Speaker.Remove_Listener(Event_Callback,"Window_WasteDisposal");
        FunctionUpdater.DestroyFunc(sleepFuncUpdater);
        Destroy(gameObject);
    }
        

    /// <summary>
    /// Performs a full rebuild for the building the window was opened for.
    /// </summary>
    public void Refresh()
    {
        Show_Instance(building);
    }
    #endregion
}
