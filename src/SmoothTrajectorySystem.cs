/*
 * Animates a ring of UI elements so that a clicked element moves into the slot that element 0
 * started in, and every other element shifts by the same number of slots. InitializePoints records
 * each RectTransform's starting anchored position and wires its Button to OnClickItem. A click
 * starts SequentialMovePointsCoroutine, unless a move is already running or the clicked element
 * already sits at that slot. The coroutine picks a direction, gives each element a target slot and
 * builds its path. It then runs one MoveSinglePoint coroutine per element in parallel, each along
 * a sine-bent line. Stored current positions are refreshed only after every move has finished.
 */
using System.Collections;
using UnityEngine.UI;

using UnityEngine;
using System.Collections.Generic;


public class SmoothTrajectorySystem : MonoBehaviour
{
    /// <summary>
    /// Slot order comes from this array, and element 0's starting position becomes the fixed
    /// target.
    /// </summary>
    [SerializeField] private RectTransform[] points;
    [Header("Movement Settings")]
    [SerializeField] private float movementDuration = 1f;
    /// <summary>
    /// Peak sideways bend in UI units; 0 or below gives straight moves.
    /// </summary>
    [SerializeField] private float curveHeight = 50f;
    [SerializeField] private AnimationCurve movementCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    
    [Header("Debug")]
    [SerializeField] private bool enableDebug = true;
    
    /// <summary>
    /// True from the start of SequentialMovePointsCoroutine until its end. Clicks and the
    /// context-menu actions check it so that animations never overlap.
    /// </summary>
    private bool isMoving = false;
    private Vector2 fixedTargetPosition; // 固定的目标位置
    
    /// <summary>
    /// One entry per non-null element, holding its transform, its button, its starting position and
    /// its last settled position.
    /// </summary>
    private List<TrajectoryPoint> trajectoryPoints = new List<TrajectoryPoint>();
    
    void Start()
    {
        InitializePoints();
    }
    
    void InitializePoints()
    {
        // 清空之前的点
        trajectoryPoints.Clear();
        
        if (points == null || points.Length == 0)
        {
            Debug.LogError("Points array is empty!");
            return;
        }
        
        // 固定设置目标位置为index 0的初始位置
        if (points[0] != null)
        {
            // If element 0 is null, the target keeps its previous value, which is (0,0) on the
            // first call.
            fixedTargetPosition = points[0].anchoredPosition;
            if (enableDebug)
                Debug.Log($"Fixed target position (index 0 initial): {fixedTargetPosition}");
        }
        
        // 初始化所有有效点
        for (int i = 0; i < points.Length; i++)
        {
            // Null entries are skipped, so a button's index is its point's place in the list.
            if (points[i] == null) continue;
            
            Button button = null;
            // The Button may sit on the element itself or on its first child; deeper children are
            // not searched.
            if (points[i].GetComponent<Button>() != null)
            {
                button = points[i].GetComponent<Button>();
            }
            else if (points[i].childCount > 0 && points[i].GetChild(0).GetComponent<Button>() != null)
            {
                button = points[i].GetChild(0).GetComponent<Button>();
            }
            
            Vector2 initialPosition = points[i].anchoredPosition;
            TrajectoryPoint point = new TrajectoryPoint(i, points[i], button, initialPosition);
            trajectoryPoints.Add(point);
            
            // 添加按钮点击事件
            if (button != null)
            {
                int index = trajectoryPoints.Count - 1;
                // Clearing listeners first stops repeated calls, such as Refresh Points, from
                // stacking handlers.
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => OnClickItem(index));
                if (enableDebug)
                    Debug.Log($"Button event added to point {i}: {points[i].name}, Initial Position: {initialPosition}");
            }
            else
            {
                Debug.LogWarning($"Point {i} ({points[i].name}) has no Button component!");
            }
        }
        
        if (enableDebug)
            Debug.Log($"Initialized {trajectoryPoints.Count} trajectory points with fixed target position");
    }
    
    private void OnClickItem(int clickedIndex)
    {
        if (enableDebug)
            Debug.Log($"Clicked point index: {clickedIndex}");
        
        if (isMoving)
        {
            if (enableDebug)
                Debug.Log("Movement in progress, ignoring click");
            return;
        }
        
        // 检查点击的点是否已经在目标位置
        if (IsPointAtTargetPosition(clickedIndex))
        {
            if (enableDebug)
                Debug.Log("Clicked point is already at target position, no movement needed");
            return;
        }
        
        StartCoroutine(SequentialMovePointsCoroutine(clickedIndex));
    }
    
    /// <summary>
    /// 检查指定点是否在目标位置
    /// </summary>
    private bool IsPointAtTargetPosition(int pointIndex)
    {
        TrajectoryPoint point = trajectoryPoints[pointIndex];
        // Compares the position stored after the last completed move, not the live transform,
        // within a 0.1-unit tolerance.
        bool isAtTarget = Vector2.Distance(point.currentPosition, fixedTargetPosition) < 0.1f;
        
        if (enableDebug)
        {
            Debug.Log($"Point {pointIndex} at target position: {isAtTarget} " +
                     $"(Current: {point.currentPosition}, Target: {fixedTargetPosition}, " +
                     $"Distance: {Vector2.Distance(point.currentPosition, fixedTargetPosition)})");
        }
        
        return isAtTarget;
    }
    
    /// <summary>
    /// 顺时针顺序移动协程 - 支持点击任意点
    /// </summary>
    IEnumerator SequentialMovePointsCoroutine(int clickedIndex)
    {
        isMoving = true;
        
        if (enableDebug)
            Debug.Log($"Starting sequential movement for point {clickedIndex} to fixed target position");
        
        // 计算移动方向和路径
        MovementDirection direction = CalculateMovementDirectionByIntermediatePoints(clickedIndex);
        
        if (enableDebug)
            Debug.Log($"Movement direction: {direction}");
        
        // 计算每个点的目标索引
        int[] targetIndices = CalculateTargetIndices(clickedIndex, direction);
        
        if (enableDebug)
        {
            Debug.Log("Target indices:");
            for (int i = 0; i < targetIndices.Length; i++)
            {
                Debug.Log($"  Point {i} -> Target index {targetIndices[i]} " +
                         $"(Position: {trajectoryPoints[targetIndices[i]].initialPosition})");
            }
        }
        
        // 计算移动路径
        List<Vector2>[] movePaths = new List<Vector2>[trajectoryPoints.Count];
        for (int i = 0; i < trajectoryPoints.Count; i++)
        {
            movePaths[i] = CalculateMovePath(i, targetIndices[i]);
            if (enableDebug)
            {
                Debug.Log($"Point {i} path: {movePaths[i].Count} steps " +
                         $"(Start: {movePaths[i][0]}, End: {movePaths[i][movePaths[i].Count-1]})");
            }
        }
        
        // 计算总移动步骤数
        int maxPathLength = 0;
        for (int i = 0; i < trajectoryPoints.Count; i++)
        {
            if (movePaths[i].Count > maxPathLength)
                maxPathLength = movePaths[i].Count;
        }
        
        // 按步骤执行移动
        for (int step = 0; step < maxPathLength; step++)
        {
            if (enableDebug)
                Debug.Log($"=== Step {step + 1}/{maxPathLength} ===");
            
            bool anyPointMoved = false;
            List<Coroutine> moveCoroutines = new List<Coroutine>();
            
            for (int i = 0; i < trajectoryPoints.Count; i++)
            {
                if (step < movePaths[i].Count - 1)
                {
                    TrajectoryPoint point = trajectoryPoints[i];
                    // Step 0 starts from the live transform rather than the stored position, so an
                    // element moved by hand starts from where it actually is.
                    Vector2 startPos = step == 0 ? point.pointTransform.anchoredPosition : movePaths[i][step];
                    Vector2 targetPos = movePaths[i][step + 1];
                    
                    if (Vector2.Distance(startPos, targetPos) > 0.1f)
                    {
                        if (enableDebug)
                            Debug.Log($"Moving point {i} from {startPos} to {targetPos}");
                        
                        // All elements of a step start together. The waits below return only once
                        // each of them has finished.
                        Coroutine moveCoroutine = StartCoroutine(MoveSinglePoint(point, startPos, targetPos, i));
                        moveCoroutines.Add(moveCoroutine);
                        anyPointMoved = true;
                    }
                    else
                    {
                        if (enableDebug)
                            Debug.Log($"Point {i} already at target position, skipping move");
                    }
                }
            }
            
            // 等待所有移动完成
            foreach (Coroutine coroutine in moveCoroutines)
            {
                yield return coroutine;
            }
            
            // 如果有点实际移动了，添加适量延迟
            if (anyPointMoved)
            {
                // A short pause follows any step that moved something.
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        // 更新状态
        UpdatePointsCurrentPositions();
        
        if (enableDebug)
        {
            Debug.Log("Sequential movement completed");
            LogCurrentPositions();
        }
        
        isMoving = false;
    }
    
    /// <summary>
    /// 单个点的平滑移动协程
    /// </summary>
    IEnumerator MoveSinglePoint(TrajectoryPoint point, Vector2 startPos, Vector2 targetPos, int pointIndex)
    {
        float elapsedTime = 0f;
        
        // If movementDuration is 0 or less, the loop is skipped and the element jumps straight to
        // the target.
        while (elapsedTime < movementDuration)
        {
            elapsedTime += Time.deltaTime;
            float progress = movementCurve.Evaluate(elapsedTime / movementDuration);
            
            Vector2 currentPos = CalculateSmoothPosition(startPos, targetPos, progress, pointIndex, trajectoryPoints.Count);
            point.pointTransform.anchoredPosition = currentPos;
            
            yield return null;
        }
        
        // 确保精确到达目标位置
        point.pointTransform.anchoredPosition = targetPos;
    }
    
    /// <summary>
    /// 计算移动方向
    /// </summary>
    private MovementDirection CalculateMovementDirectionByIntermediatePoints(int clickedIndex)
    {
        // With one or two elements, no count is made and clockwise is used.
        if (trajectoryPoints.Count <= 2)
        {
            return MovementDirection.Clockwise;
        }
        
        // 计算顺时针和逆时针的中间点数量
        int clockwiseIntermediate = clickedIndex - 1;
        if (clockwiseIntermediate < 0) clockwiseIntermediate = 0;
        
        int counterClockwiseIntermediate = trajectoryPoints.Count - clickedIndex - 1;
        if (counterClockwiseIntermediate < 0) counterClockwiseIntermediate = 0;
        
        if (enableDebug)
            Debug.Log($"Clockwise intermediate points: {clockwiseIntermediate}, CounterClockwise: {counterClockwiseIntermediate}");
        
        // 选择中间点更少的方向
        if (clockwiseIntermediate <= counterClockwiseIntermediate)
        {
            return MovementDirection.Clockwise;
        }
        else
        {
            return MovementDirection.CounterClockwise;
        }
    }
    
    /// <summary>
    /// 计算每个点的目标索引
    /// </summary>
    private int[] CalculateTargetIndices(int clickedIndex, MovementDirection direction)
    {
        int[] targetIndices = new int[trajectoryPoints.Count];
        
        for (int i = 0; i < trajectoryPoints.Count; i++)
        {
            if (direction == MovementDirection.Clockwise)
            {
                // 顺时针：每个点都移动到下面的位置，index0的点移动到最后一个位置
                targetIndices[i] = (i - clickedIndex + trajectoryPoints.Count) % trajectoryPoints.Count;
            }
            else
            {
                // 逆时针：每个点都移动到上面的位置，index0的点移动到第二个位置
                targetIndices[i] = (i + (trajectoryPoints.Count - clickedIndex)) % trajectoryPoints.Count;
            }
        }
        
        return targetIndices;
    }
    
    /// <summary>
    /// 计算移动路径
    /// </summary>
    private List<Vector2> CalculateMovePath(int currentIndex, int targetIndex)
    {
        List<Vector2> path = new List<Vector2>();
        
        // 起点：当前位置
        path.Add(trajectoryPoints[currentIndex].currentPosition);
        
        // 如果已经在目标位置，不需要移动
        if (currentIndex == targetIndex && 
            Vector2.Distance(trajectoryPoints[currentIndex].currentPosition, 
                           trajectoryPoints[targetIndex].initialPosition) < 0.1f)
        {
            return path;
        }
        
        // 终点：目标点的初始位置
        Vector2 endPos = trajectoryPoints[targetIndex].initialPosition;
        path.Add(endPos);
        
        return path;
    }
    
    /// <summary>
    /// 计算平滑位置（带曲线）
    /// </summary>
    private Vector2 CalculateSmoothPosition(Vector2 start, Vector2 end, float t, int pointIndex, int totalPoints)
    {
        Vector2 position = Vector2.Lerp(start, end, t);
        
        // 添加曲线效果
        if (curveHeight > 0)
        {
            // 使用正弦曲线偏移，让每个点的轨迹有细微差异
            float curveOffset = Mathf.Sin(t * Mathf.PI) * curveHeight;
            // Element 0 gets no bend and later elements bend more. Example with curveHeight 50,
            // element 2 of 5 and t = 0.5: 50 × 2/5 = 20 units sideways.
            float pointFactor = (float)pointIndex / totalPoints;
            Vector2 direction = (end - start).normalized;
            // Turning the direction 90° counterclockwise gives the sideways axis. When start
            // equals end, the normalized direction is zero and no bend is added.
            Vector2 perpendicular = new Vector2(-direction.y, direction.x) * curveOffset * pointFactor;
            
            return position + perpendicular;
        }
        
        return position;
    }
    
    private void UpdatePointsCurrentPositions()
    {
        foreach (TrajectoryPoint point in trajectoryPoints)
        {
            // Copies the live transform positions into the stored positions that target checks and
            // path building read.
            point.currentPosition = point.pointTransform.anchoredPosition;
        }
    }
    
    private void LogCurrentPositions()
    {
        Debug.Log("Current positions:");
        foreach (TrajectoryPoint point in trajectoryPoints)
        {
            bool isAtTarget = Vector2.Distance(point.currentPosition, fixedTargetPosition) < 0.1f;
            Debug.Log($"  Point {point.index}: {point.currentPosition} (Initial: {point.initialPosition}) [At Target: {isAtTarget}]");
        }
        Debug.Log($"Fixed target position: {fixedTargetPosition}");
    }
    
    // 调试方法
    [ContextMenu("Refresh Points")]
    private void RefreshPoints()
    {
        // Takes each direct child that has a RectTransform, in hierarchy order, and replaces the
        // inspector array with them.
        List<RectTransform> rectList = new List<RectTransform>();
        foreach (Transform t in transform)
        {
            RectTransform rect = t.GetComponent<RectTransform>();
            if (rect != null)
            {
                rectList.Add(rect);
            }
        }
        points = rectList.ToArray();
        InitializePoints();
        Debug.Log($"Refreshed points: found {trajectoryPoints.Count} trajectory points");
    }
    
    [ContextMenu("Reset to Initial Positions")]
    private void ResetToInitialPositions()
    {
        // Skipped during a move, because the running coroutines would keep overwriting these
        // positions.
        if (isMoving) return;
        
        foreach (TrajectoryPoint point in trajectoryPoints)
        {
            if (point.pointTransform != null)
            {
                point.pointTransform.anchoredPosition = point.initialPosition;
                point.currentPosition = point.initialPosition;
            }
        }
        Debug.Log("Reset all points to initial positions");
    }
    
    /// <summary>
    /// 移动index0点离开目标位置（用于测试）
    /// </summary>
    [ContextMenu("Move Point 0 Away From Target")]
    private void MovePoint0AwayFromTarget()
    {
        if (trajectoryPoints.Count > 0 && !isMoving)
        {
            // Both the stored and the live position change, so element 0 counts as off-target and
            // clicking it starts a move.
            Vector2 awayPosition = trajectoryPoints[0].currentPosition + new Vector2(100, 100);
            trajectoryPoints[0].pointTransform.anchoredPosition = awayPosition;
            trajectoryPoints[0].currentPosition = awayPosition;
            Debug.Log($"Moved point 0 away from target: {awayPosition}");
        }
    }
    
    // 测试方法：模拟从不同位置开始
    [ContextMenu("Test Movement - Point 0")]
    private void TestMovement0()
    {
        if (!isMoving && trajectoryPoints.Count > 0)
        {
            // Goes through the same guards as a real click.
            OnClickItem(0);
        }
    }
    
    [ContextMenu("Test Movement - Point 1")]
    private void TestMovement1()
    {
        if (!isMoving && trajectoryPoints.Count > 1)
        {
            OnClickItem(1);
        }
    }
    
    [ContextMenu("Test Movement - Last Point")]
    private void TestMovementLast()
    {
        // Needs more than one element, like the test for element 1.
        if (!isMoving && trajectoryPoints.Count > 1)
        {
            OnClickItem(trajectoryPoints.Count - 1);
        }
    }
    
    [ContextMenu("Check All Points Target Status")]
    private void CheckAllPointsTargetStatus()
    {
        Debug.Log("=== All Points Target Status ===");
        for (int i = 0; i < trajectoryPoints.Count; i++)
        {
            // Uses stored positions, so the result shows the layout as of the last completed move.
            bool isAtTarget = IsPointAtTargetPosition(i);
            Debug.Log($"Point {i}: At Target = {isAtTarget}, Position = {trajectoryPoints[i].currentPosition}");
        }
    }
    
    private enum MovementDirection
    {
        Clockwise,
        CounterClockwise
    }
}
