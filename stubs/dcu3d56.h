/*
 * A plain stand-in for the native 3D constraint solver dcu3d56.dll, which cannot be had here.
 * It keeps the model that the DraveVia wrapper builds, calls the wrapper's callbacks and
 * reports what it computes from their answers; it solves nothing. Its files are built by
 * DraveVia.csproj into the output folders as libdcu3d56.dll.so.
 */
#ifndef DCU3D56_STUB_H
#define DCU3D56_STUB_H

#include <stdio.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))

/* Logical */
#define DCM_FALSE 0
#define DCM_TRUE 1

/* Outcome */
#define OUTCOME_SUCCEEDED 0
#define OUTCOME_INVALID_PARAMETERS 1
#define OUTCOME_FAILED 2

/* NodeType, also the kind of a node */
enum { KIND_G = 0, KIND_D, KIND_R, KIND_E, KIND_V, KIND_P };

/* How a d node was added */
enum { DIM_D = 0, DIM_DP, DIM_D3, DIM_BOUNDED, DIM_INFO, DIM_R };

/* The slots of the callback table, in the order of InternalFrustumDelegates. */
enum {
    FN_G_IDENTIFY, FN_POINT_POINT, FN_LINE_POINT, FN_LINE_DIRECTION, FN_CIRCLE_CENTER, FN_CIRCLE_AXIS,
    FN_CIRCLE_RADIUS, FN_PLANE_NORMAL, FN_PLANE_POINT, FN_CYLINDER_CENTER, FN_CYLINDER_AXIS, FN_CYLINDER_RADIUS,
    FN_SPHERE_CENTER, FN_SPHERE_RADIUS, FN_CONE_DATA, FN_TORUS_DATA, FN_ELLIPSE_DATA, FN_PATTERN_DATA,
    FN_DOF_OF_SET, FN_DIMENSION_TYPE, FN_DIMENSION_VALUE, FN_PATTERN_NEW_VALUE, FN_PATTERN_MULTIPLIERS,
    FN_DIMENSION_BOUNDS, FN_ANGLE_AXIS, FN_DIMENSION_ALIGN, FN_TANGENT_ALIGNMENT, FN_DIMENSION_HALF_SPACE,
    FN_DIMENSION_SURFACE_ORIENTATION, FN_EQUAL_RADIUS_TYPE, FN_D_STATUS, FN_DIMENSION_TO_COMPONENT,
    FN_DIMENSION_POINT, FN_DIMENSION_POINT_UPDATE, FN_DIMENSION_PARAMETER, FN_DIMENSION_PARAMETER_UPDATE,
    FN_DIMENSION_PARAMETERS, FN_DIMENSION_PARAMETERS_UPDATE, FN_ELLIPSE_DIMENSION_PARAMETER, FN_DIMENSION_RIGID,
    FN_DIRECTED_DISTANCE, FN_D_SATISFIED_STATUS, FN_E_SATISFIED_STATUS, FN_R_SATISFIED_STATUS, FN_TRANSFORM,
    FN_SET_RADIUS, FN_SET_MINOR_RADIUS, FN_SET_HALF_ANGLE, FN_G_STATUS, FN_P_STATUS, FN_NEW_UNDERDEFINED_STATUS,
    FN_SWEEP_LIMITS, FN_SWEEP_EVALUATOR, FN_SWEEP_DIRECTION, FN_SWEEP_N_DISCONS, FN_SWEEP_DISCON_VALUES,
    FN_SWEEP_DISCON_DATA, FN_SPIN_LIMITS, FN_SPIN_EVALUATOR, FN_SPIN_AXIS, FN_PARAMETRIC_CURVE_LIMITS,
    FN_PARAMETRIC_CURVE_EVALUATOR, FN_PCURVE_N_DISCONS, FN_PCURVE_DISCON_VALUES, FN_PCURVE_DISCON_DATA,
    FN_PARAMETRIC_CURVE_PLANAR, FN_PARAMETRIC_SURFACE_LIMITS, FN_PARAMETRIC_SURFACE_EVALUATOR,
    FN_PSURF_N_DISCONS, FN_PSURF_DISCON_VALUES, FN_PSURF_DISCON_DATA, FN_SPLINE_CHANGED, FN_SPLINE_STATUS,
    FN_SPLINE_UPDATE, FN_EQUATION_CONSTANT_VALUE, FN_EQUATION_COEFFICIENT_VALUE, FN_VARIABLE_START_VALUE,
    FN_VARIABLE_NEW_VALUE, FN_VARIABLE_ANGLE_VALUE, FN_E_STATUS, FN_V_STATUS, FN_EQUATION_TYPE,
    FN_EQUATION_DERIVATIVE_VALUE, FN_EQUATION_RESIDUAL, FN_ERASED_NODE, FN_PARAMETRIC_REGENERATE,
    FN_INTEGRATION_DEBUG_MESSAGE, FN_ABORT_CONTINUE, FN_ABORT_STOP, FN_ABORT_DCM, FN_DEBUG_MESSAGE,
    FN_RUN_MULTIPLE_TASKS,
    FN_COUNT
};

typedef struct dcm_node dcm_node;

/* A bias on a node: its type, value and, for geometry, the component biased. */
typedef struct {
    int type;
    double value;
    int component;
} dcm_bias;

/* One term of an equation: a variable and its coefficient, given as a pointer or a value. */
typedef struct {
    dcm_node *v;
    void *coefficient;
    double value;
    int has_value;
} dcm_term;

struct dcm_node {
    int kind;            /* KIND_* */
    void *app;           /* the pointer handed back to the application */
    char *label;
    int dim_kind;        /* DIM_* for d and r nodes */
    dcm_node *g[3];      /* geometries of a d (2 or 3) or r (1), or p nodes of a dp; the geometry of a p */
    dcm_node *d;         /* the dimension of a p, or the d or r a v is bound to */
    dcm_node *set;       /* the set a g was moved into */
    dcm_node **pattern;  /* the pattern elements of a pattern array g */
    int n_pattern;
    int fixed;
    double constant;     /* of an equation */
    int has_constant;
    dcm_term *terms;     /* of an equation */
    int n_terms;
    dcm_bias *biases;
    int n_biases;
    void *ev;            /* kept by evaluate.c */
    void *bs;            /* kept by spline.c */
    dcm_node *next;
};

/* The File that the wrapper hands to DCM3_journal_by_ptr. */
typedef struct {
    void *file;
    size_t (*fwrite_function)(const void *ptr, size_t size, size_t count, void *stream);
    int (*fflush_function)(void *stream);
} dcm_file;

/* The number of keys of the option table in settings.c. */
#define OPTION_KEYS 13

typedef struct {
    void *ap;
    double res_linear;
    double size;
    void *fn[FN_COUNT];  /* the callback table, zero where the application gave none */
    dcm_node *first;
    dcm_node *last;
    int n_nodes;
    FILE *journal_file;
    dcm_file journal_ptr;
    int journal_by_ptr;
    int options[OPTION_KEYS];   /* kept by settings.c */
    int data_checking;
    int bias_in_use;
    void *ev;            /* kept by evaluate.c */
} dcm_system;

/* Journals one call, when a journal is on: every entry point calls it first. */
void stub_journal(dcm_system *s, const char *call);
#define ENTER(s) stub_journal((s), __func__)

/* A new node of the given kind for the application pointer app, at the end of the model. */
dcm_node *stub_new_node(dcm_system *s, int kind, void *app);

/* The node at p when s holds one (of the given kind, or any kind for -1), else NULL. */
dcm_node *stub_find(dcm_system *s, void *p, int kind);

/* Sets the options of a new system to their defaults. */
void stub_default_options(dcm_system *s);

/* Called before a node is freed, so each part can drop what it keeps for it. */
void ev_node_erased(dcm_system *s, dcm_node *n);
void bs_node_erased(dcm_system *s, dcm_node *n);

#endif
