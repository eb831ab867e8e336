/*
 * Groups page elements into columns, orders them, and promotes some paragraphs to headings.
 * AssignClusters uses SplitByWeights when column start positions are supplied. Otherwise it links
 * non-CaptureState elements into groups by breadth-first search over horizontal overlap, and each
 * CaptureState element then joins the group it overlaps most. Each element's layer becomes its
 * group's rank by leftmost X, and the caller's list is reordered in place by layer and then Y.
 * FragmentOversizedItems copies elements into the node's items, replacing qualifying Paragraph
 * items with Heading copies.
 */
using InvoiceRecognition.Services.Intelligence;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class ColumnDetector2
{

  #region 需要的方法(Required methods)

  #region 排版段落识别(Layout paragraph recognition)

  /// <summary>
  /// 优化的两阶段排序方法
  /// 第一阶段：识别段落（表格）
  /// 第二阶段：在段落内部 + 段落之间优化排序
  /// </summary>
  private static void AssignClusters(LayoutNode node, List<ElementBase> elements,
      List<double> columnStarts)
  {
    var state = new LeftmostFinder();
    // state shares the caller's list reference, so the Clear and AddRange calls later reorder the
    // list the caller passed in.
    state.elements = elements;
    if (columnStarts.Count > 0)
    {
      // When column starts are known, the overlap grouping below is skipped entirely.
      SplitByWeights(node, state.elements, columnStarts);
      return;
    }
    
    // 第 1 步：识别段落
    state.indexes = new int[state.elements.Count];
    // -1 marks an element as ungrouped. CaptureState elements keep -1 throughout, and the later
    // loops rely on this to tell them apart.
    Array.Fill(state.indexes, -1);

    var paragraphId = 0;

    for (var i = 0; i < state.elements.Count; i++)
    {
      if (state.indexes[i] != -1 || state.elements[i] is CaptureState)
      {
        continue;
      }

      state.indexes[i] = paragraphId;

      // BFS 查找水平方向重叠的文本块
      var queue = new Queue<int>();
      queue.Enqueue(i);
      // Grouping is transitive: if A overlaps B and B overlaps C, all three share one id even when
      // A and C do not overlap. Each dequeue scans every element, so the cost is quadratic.
      while (queue.Count > 0)
      {
        var current = queue.Dequeue();

        for (var j = 0; j < state.elements.Count; j++)
        {
          if (state.indexes[j] != -1 || state.elements[j] is CaptureState)
          {
            continue;
          }

          // 水平方向有重叠
          if (state.elements[current].Bounds2.HorizontalOverlap(state.elements[j].Bounds2) > 0d)
          {
            state.indexes[j] = paragraphId;
            queue.Enqueue(j);
          }
        }
      }

      paragraphId++;
    }

    // 第 2 步：如果没有段落，直接进行全局排序
    if (paragraphId == 0)
    {
      foreach (var t in state.elements)
      {
        t.SetLayer(0);
      }

      node.SetColumnCount(1);
      var sortedGlobal = state.elements
          .OrderBy(d => d.Bounds2.Y)
          .ToList();
      state.elements.Clear();
      state.elements.AddRange(sortedGlobal);
      return;
    }

    #region 段落按照X坐标排序

    // Group ids are ranked by leftmost X. For example, group 0 at X=300 and group 1 at X=50 give
    // the map {1→0, 0→1}, so the left group becomes layer 0.
    var paragraphOrder = Enumerable.Range(0, paragraphId)
        .OrderBy(p => state.FindLeftmostX(p))
        .Select((p, i) => (p, i))
        .ToDictionary(x => x.p, x => x.i);

    for (var i = 0; i < state.elements.Count; i++)
    {
      if (state.indexes[i] != -1)
      {
        state.elements[i].SetLayer(paragraphOrder[state.indexes[i]]);
      }
    }
    #endregion

    #region 将未分组的元素分配到重叠最大的段落

    for (var i = 0; i < state.elements.Count; i++)
    {
      if (state.elements[i] is not CaptureState)
      {
        continue;
      }

      var bestParagraph = 0;
      // Starting at -1 means the first grouped element wins even with zero overlap, so every
      // CaptureState element gets a layer. On a tie, the earlier element keeps the win.
      var maxOverlap = -1d;
      for (var j = 0; j < state.elements.Count; j++)
      {
        if (state.indexes[j] == -1)
        {
          continue;
        }

        var overlap = state.elements[i].Bounds2.HorizontalOverlap(state.elements[j].Bounds2);
        if (overlap > maxOverlap)
        {
          maxOverlap = overlap;
          bestParagraph = paragraphOrder[state.indexes[j]];
        }
      }

      state.elements[i].SetLayer(bestParagraph);
    }

    #endregion

    #region 段落内部排序和文本顺序优化

    // The column count is the number of overlap groups found.
    node.SetColumnCount(paragraphId);

    var sortedItems = state.elements
        .OrderBy(d => d.GetLayer())
        .ThenBy(d => d.Bounds2.Y)
        .ToList();

    state.elements.Clear();
    state.elements.AddRange(sortedItems);
    #endregion

  }

  /// <summary>
  /// 段落识别;
  /// </summary>
  /// <param name="elements"></param>
  /// <param name="columnStarts"></param>
  private static void SplitByWeights(LayoutNode node, List<ElementBase> elements,
      List<double> columnStarts)
  {
    var state = new ColumnIndexer();
    state.columnStarts = columnStarts;
    // Only elements passing IsColumnElement are indexed, and they are sorted by X. Every element
    // in the original list still receives a layer below.
    state.elements = elements.Where(state.IsColumnElement).OrderBy(d => d.Bounds2.X).ToList();
    state.indexByElement = state
        .elements.Select((p, i) => (p, i)).ToDictionary(x => x.p, x => x.i);

    foreach (var textItem in elements)
    {
      textItem.SetLayer(state.CountColumnsBefore(textItem));
    }

    // n column starts split the page into n+1 columns.
    node.SetColumnCount(state.columnStarts.Count + 1);
    // Elements are ordered by column slot, then layer, then top-to-bottom, with X breaking the
    // remaining ties.
    var sortedItems = elements
        .OrderBy(d => state.GetColumnSlot(d))
        .ThenBy(d => d.GetLayer())
        .ThenBy(d => d.Bounds2.Y)
        .ThenBy(d => d.Bounds2.X)
        .ToList();
    elements.Clear();
    elements.AddRange(sortedItems);
  }
  #endregion

  #region 检测和标记Layout元素(Detects and marks Layout elements)

  /// <summary>
  /// 检测并标记Layout元素(Detects and marks Layout elements)
  /// </summary>
  /// <param name="elements">文本元素列表(List of text elements)</param>
  /// <param name="averageFontHeight">平均字体高度(Average font height)</param>
  private void FragmentOversizedItems(LayoutNode node, List<ElementBase> elements, double averageFontHeight)
  {
    foreach (var item in elements)
    {
      // These types, like any non-Paragraph below, are passed through unchanged so the output
      // keeps the input order.
      if (item is RequiredFlagHolder || item is EmptyNode)
      {
        node.GetItems().Add(item);
        continue;
      }

      // 只处理Paragraph类型(Only process Paragraph type)
      if (item is not Paragraph pdfTextData)
      {
        node.GetItems().Add(item);
        continue;
      }

      #region 按照字体高度判断是否是Layout类型

      // A zero or negative average disables the size rule, leaving IsParagraphLine as the only way
      // to promote.
      if (averageFontHeight > 0 && pdfTextData.FontSize >= averageFontHeight * options.GetRatio45())
      {
        // 字体高度大于当前页平均值LayoutHeightRatio倍(Font height greater than LayoutHeightRatio times the average height of the current page)
        var layoutData = new Heading
        {
          Bounds2 = pdfTextData.Bounds2,
          Members = pdfTextData.Members
        };
        // Layout置信度更高(Layout confidence is higher)
        layoutData.SetConfidence(0.8);
        layoutData.SetStyle(pdfTextData.GetStyle());
        layoutData.SetLayer(pdfTextData.GetLayer());
        layoutData.Text = pdfTextData.JoinedText();
        layoutData.FontName = pdfTextData.FontName;
        layoutData.FontHeight = pdfTextData.FontSize;
        layoutData.Level = 1;

        node.GetItems().Add(layoutData);
      }
      else if (IsParagraphLine(pdfTextData, averageFontHeight))
      {
        // 当前值异常(与历史值比较)(Current value is abnormal (compared with historical values))
        var layoutData = new Heading
        {
          Bounds2 = pdfTextData.Bounds2,
          Members = pdfTextData.Members
        };
        layoutData.SetConfidence(0.7);
        layoutData.SetStyle(pdfTextData.GetStyle());
        layoutData.SetLayer(pdfTextData.GetLayer());
        layoutData.Text = pdfTextData.JoinedText();
        layoutData.FontName = pdfTextData.FontName;
        layoutData.FontHeight = pdfTextData.FontSize;
        layoutData.Level = 1;
        // Only this branch sets visibility explicitly.
        layoutData.SetVisible(true);
        node.GetItems().Add(layoutData);

      }
      else
      {
        // Paragraphs that are not promoted are added as they are.
        node.GetItems().Add(pdfTextData);
      }
      #endregion
    }
  }

  #endregion

  #endregion
}
