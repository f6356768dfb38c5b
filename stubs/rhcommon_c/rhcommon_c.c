/* Stand-in for the host's native library rhcommon_c: the print/export dialog and the array of page settings
 * ("print infos") it hands back. Only the entries the plug-ins' P/Invokes name are exported. No dialog is shown: the
 * answer is what a plain host's dialog gives when it is confirmed as it opens, one page per view of the host's
 * standard layout, at the size and resolution of the settings passed in, or US Letter landscape at 300 dpi. */
#include <stdbool.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* The standard layout's views, by index: Top, Front, Right, Perspective (the managed view table keeps this order). */
#define VIEW_COUNT 4

/* Kept in step with the managed stand-in's PrintInfo struct (Rhino.Runtime.Interop). */
typedef struct
{
  int width, height; /* media size, in dots */
  double dpi;
  int crop_left, crop_top, crop_right, crop_bottom; /* the drawn area on the page, in dots */
  int view;          /* index of the view drawn on the page */
  int selected_only; /* nonzero: only the selected objects are drawn */
} print_info;

typedef struct
{
  int count;
  print_info *items;
} print_info_array;

print_info_array *CRhinoPrintInfoArray_New(void)
{
  return calloc(1, sizeof(print_info_array));
}

void CRhinoPrintInfoArray_Delete(print_info_array *p)
{
  if (!p)
    return;
  free(p->items);
  free(p);
}

int CRhinoPrintInfoArray_Count(const print_info_array *p)
{
  return p ? p->count : 0;
}

print_info *CRhinoPrintInfoArray_Item(print_info_array *p, int index)
{
  return p && index >= 0 && index < p->count ? &p->items[index] : NULL;
}

void CRhinoPrintInfo_PageSize(const print_info *info, int *pageWidth, int *pageHeight, double *dpi, int *cropLeft,
                              int *cropTop, int *cropRight, int *cropBottom)
{
  if (!info)
    return;
  *pageWidth = info->width;
  *pageHeight = info->height;
  *dpi = info->dpi;
  *cropLeft = info->crop_left;
  *cropTop = info->crop_top;
  *cropRight = info->crop_right;
  *cropBottom = info->crop_bottom;
}

print_info_array *RhinoPrintExportDialog_Show2(const uint16_t *title, bool exportSelected, const print_info *seed)
{
  print_info page = {3300, 2550, 300.0, 0, 0, 3300, 2550, 0, 0};
  if (seed && seed->width > 0 && seed->height > 0 && seed->dpi > 0)
    page = *seed;
  page.selected_only = exportSelected;

  print_info_array *pages = CRhinoPrintInfoArray_New();
  pages->items = calloc(VIEW_COUNT, sizeof(print_info));
  for (int i = 0; i < VIEW_COUNT; i++)
  {
    pages->items[i] = page;
    pages->items[i].view = i;
  }
  pages->count = VIEW_COUNT;
  return pages;
}

/* The Mac platform layer's hook for the render-content UI holder: the native side keeps the managed function that
 * makes a section holder, and would call it when a content editor needs one (nothing here does). */
typedef void *(*create_ui_holder_proc)(void *parent);
static create_ui_holder_proc g_create_ui_holder;

void RHC_Rdk_UiHolder_SetPlatformCallbacks(create_ui_holder_proc createFromCpp)
{
  g_create_ui_holder = createFromCpp;
}

/* The Commands plug-in's hooks: the native side keeps the managed functions it calls when the Insert command shows
 * block properties, when a file is dropped on the main window, when a text field is built and when it asks whether
 * an options page is an annotation style's page. The RhCmn_Call* entries are the host's native side calling them
 * (the stand-in host's managed side calls these where the host would). */
typedef struct
{
  uint32_t data1;
  uint16_t data2, data3;
  uint8_t data4[8];
} guid_t;
typedef int (*block_properties_proc)(void *parent, void *args);
typedef int (*drop_file_proc)(unsigned int document, const void *fileName);
typedef bool (*text_field_proc)(void *result, int x, int y);
typedef int (*is_style_page_proc)(void *page, guid_t styleId);
static block_properties_proc g_block_properties;
static drop_file_proc g_drop_file;
static text_field_proc g_text_field;
static is_style_page_proc g_is_style_page;

void CRhCmnCommandsCallbacks_SetHooks(block_properties_proc blockProperties, drop_file_proc dropFile, text_field_proc textField,
                                      is_style_page_proc isStylePage)
{
  g_block_properties = blockProperties;
  g_drop_file = dropFile;
  g_text_field = textField;
  g_is_style_page = isStylePage;
}

/* Each answers as a host without the plug-in would (-1 or false: nothing done) when the hook was never set. */
int RhCmn_CallBlockProperties(void *parent, void *args)
{
  return g_block_properties ? g_block_properties(parent, args) : -1;
}

int RhCmn_CallDropFile(unsigned int document, const void *fileName)
{
  return g_drop_file ? g_drop_file(document, fileName) : -1;
}

bool RhCmn_CallTextField(void *result, int x, int y)
{
  return g_text_field && g_text_field(result, x, y);
}

int RhCmn_CallIsStylePage(void *page, guid_t styleId)
{
  return g_is_style_page ? g_is_style_page(page, styleId) : 0;
}
